using System.Threading;
using Valmebex.MicroPhocus.Application;
using Valmebex.MicroPhocus.Application.ViewModels;
using Valmebex.MVVM;
using Valmebex.MVVM.Messaging;
using Xunit;

namespace MicroPhocus.Tests.Application
{
    /// <summary>
    /// The shell view model as App creates it, with a main window stand-in that has no UI context.
    /// </summary>
    public class ShellNavigationTests
    {
        private class Window : IShellView
        {
            public SynchronizationContext Context { get { return null; } }
            public void Close() { }
        }

        private class TestPage : Page
        {
            public bool Allow = true;
            public int To, Away;
            public override bool PreNavigate() { return Allow; }
            public override void OnNavigateTo() { To++; }
            public override void OnNavigateAway() { Away++; }
        }

        [Fact]
        public void StartsOnHomePageAndShowsThePageNavigatedTo()
        {
            var shell = new ShellViewModel(new Window());
            Assert.IsType<HomePageViewModel>(shell.CurrentPage);

            var first = new TestPage();
            var second = new TestPage();
            Assert.True(Nav.Service.NavigateTo(first, true));
            Assert.Same(first, shell.CurrentPage);
            Assert.True(Nav.Service.NavigateTo(second, true));
            Assert.Same(second, shell.CurrentPage);
            Assert.Equal(1, first.To);
            Assert.Equal(1, first.Away);
            Assert.Equal(1, second.To);
        }

        [Fact]
        public void RefusedPageAndCannotNavigateKeepTheCurrentPage()
        {
            var shell = new ShellViewModel(new Window());
            var shown = shell.CurrentPage;

            var refusing = new TestPage { Allow = false };
            Assert.False(Nav.Service.NavigateTo(refusing, true));
            Assert.Same(shown, shell.CurrentPage);
            Assert.Equal(0, refusing.To);

            var page = new TestPage();
            Mediator.PostMessage(MessageKeys.CannotNavigate);
            try
            {
                Assert.False(Nav.Service.NavigateTo(page, true));
                Assert.Same(shown, shell.CurrentPage);
            }
            finally
            {
                Mediator.PostMessage(MessageKeys.CanNavigate);
            }
            Assert.True(Nav.Service.NavigateTo(page, true));
            Assert.Same(page, shell.CurrentPage);
        }

        [Fact]
        public void DialogShowsUntilOneOfItsCommandsClosesIt()
        {
            var shell = new ShellViewModel(new Window());
            bool ran = false;
            var ok = new DialogCommand(DialogCommandType.Accept) { Command = new RelayCommand(p => ran = true) };

            var dialog = DialogViewModel.ShowDialog("Header", "Text", new[] { ok });
            Assert.Same(dialog, shell.Dialog);

            ok.Command.Execute(null);
            Assert.True(ran);
            Assert.Null(shell.Dialog);
        }
    }
}
