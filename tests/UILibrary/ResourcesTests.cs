using System.Linq;
using System.Reflection;
using Valmebex.UILibrary.Wpf;
using Xunit;

namespace MicroPhocus.Tests.UILibrary
{
    /// <summary>
    /// Wpf/Resources.resx ships under the manifest name its designer reads, with a text for every
    /// key the designer names (DialogButtons and NumericUpDown read them in their static
    /// constructors).
    /// </summary>
    public class ResourcesTests
    {
        [Fact]
        public void EveryDesignerKey_HasAText()
        {
            var keys = typeof(Resources).GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Where(p => p.PropertyType == typeof(string)).Select(p => p.Name).ToList();

            Assert.Equal(28, keys.Count);
            Assert.All(keys, k => Assert.False(string.IsNullOrEmpty(ResourceSetManager.Set.GetString(k)), k));
            Assert.Equal("OK", ResourceSetManager.Set.GetString("String_Dialog_ButtonInfo_Ok"));
        }
    }
}
