/*
 * Bundles a file-selection tag and the chosen file paths for a native import, together with a
 * progress bar for it.
 */
using DalleRex.CommonLib;

namespace DalleRex.CommonData
{
    public class ImportNativeArg
    {
        string mstrTag;
        string[] mstrFiles;
        PWProgressBar mobjUI;
        public ImportNativeArg(string astrFileSelectInfoTag, string[] astrFiles)
        {
            mstrTag = astrFileSelectInfoTag;
            mstrFiles = astrFiles;
            // Each argument object gets its own new progress bar, which the UI setter can replace.
            mobjUI = new PWProgressBar();
        }
        public string FileSelectInfoTag
        {
            get
            {
                return mstrTag;
            }
            set
            {
                mstrTag = value;
            }
        }
        public string[] Files
        {
            get
            {
                return mstrFiles;
            }
            set
            {
                mstrFiles = value;
            }
        }
        public PWProgressBar UI
        {
            get
            {
                return mobjUI;
            }
            set
            {
                mobjUI = value;
            }
        }
    }
}
