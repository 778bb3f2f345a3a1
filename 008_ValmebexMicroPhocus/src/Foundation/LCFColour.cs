/*
 * Wraps each value of LCFLevelEnum in an object that exposes a localized display name, the enum
 * member name and the integer value. The static constructor fills one shared observable collection
 * with a wrapper for every enum value, in the order Enum.GetValues returns them, before the class
 * is first used.
 */
using System;
using System.Collections.ObjectModel;
using Valmebex.MicroPhocus.Properties;

namespace Valmebex.MicroPhocus.Foundation
{
  public class LCFColour
  {
    public static ObservableCollection<LCFColour> LCFCollection
    {
      get; private set;
    }

    public LCFLevelEnum LCFlevel;
    public string DisplayName {
      get
      {
        // The name comes from GetDescription, so a level with no case there shows an empty string
        // rather than throwing.
        return GetDescription(this.LCFlevel);
      }
    }

    public string ColourName
    {
      get
      {
        return Enum.GetName(typeof(LCFLevelEnum), this.LCFlevel);
      }
    }

    public int Number
    {
      get
      {
        return (int)this.LCFlevel;
      }
    }


    /// <summary>
    /// Static constructor to create LCF grading colors
    /// </summary>
    static LCFColour()
    {
      LCFCollection = new ObservableCollection<LCFColour>();
      // Because the list is built from the enum itself, adding a member to LCFLevelEnum adds an
      // entry here with no other change.
      foreach (var value in Enum.GetValues(typeof(LCFLevelEnum)))
      {
        LCFCollection.Add(new LCFColour((LCFLevelEnum)value));
      }
    }


    /// <summary>
    /// constructor
    /// </summary>
    public LCFColour(LCFLevelEnum lCFLevelEnum)
    {
      this.LCFlevel = lCFLevelEnum;
    }

    /// <summary>
    /// Get the description method
    /// </summary>
    public static string GetDescription(LCFLevelEnum value)
    {
      switch (value)
      {
        case LCFLevelEnum.SteelBlue:
          return Resources.sBlue;// "Blue";
        case LCFLevelEnum.ForestGreen:
          return Resources.sGreen;//"Green";
        case LCFLevelEnum.Orange:
          return Resources.sOrange;//"Orange";
        case LCFLevelEnum.Red:
          return Resources.sRed;//"Red";
        default:
          // Any level not matched above, including an integer cast to the enum that names no
          // member, gets an empty description.
          return string.Empty;
      }
    }
  }
}
