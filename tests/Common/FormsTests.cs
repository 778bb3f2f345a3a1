using System.Linq;
using System.Windows.Forms;
using DalleRex.CommonLib;
using Valmebex.CommonStuff;
using Valmebex.Utilities;
using Xunit;

namespace MicroPhocus.Tests.Common
{
	/// <summary>
	/// The forms and controls load the resources their designer code asks for.
	/// </summary>
	public class FormsTests
	{
		[Fact]
		public void FormsAndControls_LoadTheirResources()
		{
			using (ListMsgBox objBox = new ListMsgBox(new[] { "one", "two" }, "Import"))
			{
				Assert.Equal(2, objBox.Controls.OfType<ListBox>().Single().Items.Count);
				Assert.False(string.IsNullOrEmpty(objBox.Text));
			}
			using (Progress objProgress = new Progress(null)) { }
			using (ValmebexProgressForm objForm = new ValmebexProgressForm()) { }
			using (PropertiesControl objProperties = new PropertiesControl()) { }
			using (SelectionControl objSelection = new SelectionControl())
				Assert.NotNull(objSelection.Controls[0].BackgroundImage);
		}
	}
}
