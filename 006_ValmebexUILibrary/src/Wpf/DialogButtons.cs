namespace Valmebex.UILibrary.Wpf
{
    /// <summary>
    /// Provides a list of predefined dialog buttons. This class can not be inherited.
    /// </summary>
    public static class DialogButtons
    {
        /// <summary>
        /// Gets a predefined dialog button of type "Yes" with the key as <see cref="DialogResponse.Yes"/>.
        /// </summary>
        public static DialogButtonInfo Yes { get { return yes; } }
        /// <summary>
        /// Gets a predefined dialog button of type "No" with the key as <see cref="DialogResponse.No"/>.
        /// </summary>
        public static DialogButtonInfo No { get { return no; } }
        /// <summary>
        /// Gets a predefined dialog button of type "Abort" with the key as <see cref="DialogResponse.Abort"/>.
        /// </summary>
        public static DialogButtonInfo Abort { get { return abort; } }
        /// <summary>
        /// Gets a predefined dialog button of type "Retry" with the key as <see cref="DialogResponse.Retry"/>.
        /// </summary>
        public static DialogButtonInfo Retry { get { return retry; } }
        /// <summary>
        /// Gets a predefined dialog button of type "Fail" with the key as <see cref="DialogResponse.Fail"/>.
        /// </summary>
        public static DialogButtonInfo Fail { get { return fail; } }
        /// <summary>
        /// Gets a predefined dialog button of type "Cancel" with the key as <see cref="DialogResponse.Cancel"/>.
        /// </summary>
        public static DialogButtonInfo Cancel { get { return cancel; } }
        /// <summary>
        /// Gets a predefined dialog button of type "Ok" with the key as <see cref="DialogResponse.OK"/>.
        /// </summary>
        public static DialogButtonInfo Ok { get { return ok; } }

        /// <summary>
        /// These are single shared instances, so changing IsEnabled on one affects every dialog
        /// using that button. The text is read once, with whatever resource culture is current when
        /// this type is first used.
        /// </summary>
        static DialogButtonInfo yes = new DialogButtonInfo(DialogResponse.Yes, Resources.String_Dialog_ButtonInfo_Yes);
        static DialogButtonInfo no = new DialogButtonInfo(DialogResponse.No, Resources.String_Dialog_ButtonInfo_No);
        static DialogButtonInfo abort = new DialogButtonInfo(DialogResponse.Abort, Resources.String_Dialog_ButtonInfo_Abort);
        static DialogButtonInfo cancel = new DialogButtonInfo(DialogResponse.Cancel, Resources.String_Dialog_ButtonInfo_Cancel);
        static DialogButtonInfo fail = new DialogButtonInfo(DialogResponse.Fail, Resources.String_Dialog_ButtonInfo_Fail);
        static DialogButtonInfo retry = new DialogButtonInfo(DialogResponse.Retry, Resources.String_Dialog_ButtonInfo_Retry);
        /// <summary>
        /// Later changes to Resources.Culture do not update texts that were already read.
        /// </summary>
        static DialogButtonInfo ok = new DialogButtonInfo(DialogResponse.OK, Resources.String_Dialog_ButtonInfo_Ok);
    }
}
