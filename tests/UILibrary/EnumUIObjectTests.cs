using System.Linq;
using Valmebex.UILibrary;
using Xunit;

namespace MicroPhocus.Tests.UILibrary
{
    /// <summary>
    /// Enum values as localised UI objects: texts come from a ResourceManager, keyed by prefix
    /// plus the enum name; a value without a text shows its own name.
    /// </summary>
    public class EnumUIObjectTests
    {
        private enum Answer { Yes, No, Maybe }

        /// <summary>
        /// The library's own texts: "String_Dialog_ButtonInfo_Yes" is "Yes", "..._Ok" is "OK".
        /// </summary>
        private static readonly ResourceSetManager Texts = new ResourceSetManager();
        private const string Prefix = "String_Dialog_ButtonInfo_";

        [Fact]
        public void GetOptions_LocalisesEachValue_AndFallsBackToTheEnumName()
        {
            var options = EnumTools.GetOptions(typeof(Answer), Texts, Prefix).ToList();

            Assert.Equal(new[] { "Yes", "No", "Maybe" }, options.Select(o => o.DisplayString));
            Assert.Equal(new[] { false, false, true }, options.Select(o => o.HasLocalisationFailed));
            Assert.Equal(Prefix + "Maybe", options[2].ResourceLookupKey);
        }

        [Fact]
        public void Localisation_UsesTheResourceText_NotTheEnumName()
        {
            // "Ok" is the key's spelling, "OK" the resource's text.
            Assert.Equal("OK", DialogKey.Ok.ToLocalisedString(Texts, Prefix));
            Assert.Equal("OK", DialogKey.Ok.ToUIObject(Texts, Prefix).DisplayString);
            Assert.Null(DialogKey.Ok.ToLocalisedString(Texts, "NoSuchPrefix_"));
        }

        [Fact]
        public void SettingPropertiesLater_RelocalisesTheValue()
        {
            // The order XAML sets them in: value, then manager, then prefix.
            var o = new EnumUIObject { Value = DialogKey.Ok };
            Assert.Equal("Ok", o.DisplayString);
            Assert.True(o.HasLocalisationFailed);

            o.ResourceManager = Texts;
            o.ResourceLookupKey = Prefix;

            Assert.False(o.HasLocalisationFailed);
            Assert.Equal("OK", o.DisplayString);
            Assert.Equal("OK", o.ToString());
        }

        [Fact]
        public void Equals_MatchesTheSameValue_AsWrapperOrBareEnum()
        {
            var yes = Answer.Yes.ToUIObject();

            Assert.True(yes.Equals(Answer.Yes));
            Assert.True(yes.Equals(Answer.Yes.ToUIObject(Texts, Prefix)));
            Assert.False(yes.Equals(Answer.No.ToUIObject()));
            // Same underlying number, other enum type.
            Assert.False(yes.Equals(DialogKey.Ok.ToUIObject()));
            Assert.Equal(Answer.Yes, (System.Enum)yes);
        }

        private enum DialogKey { Ok }
    }
}
