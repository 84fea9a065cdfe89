using System;
using System.Threading.Tasks;
using BradaRio.Services;
using Xamarin.Forms;

namespace BradaRio.Views
{
    public partial class MasterDetailHomePage : FlyoutPage, IDisposable
    {
        // To detect redundant calls
        private bool disposedValue;

        public MasterDetailHomePage(IAuthorizationService authorizationService)
        {
            InitializeComponent();
            // The Popped handler and Dispose both cast Detail to NavigationPage, so Detail must
            // stay a NavigationPage.
            Detail = new NavigationPage(new ModuleCollectionCarouselPage(authorizationService.CurrentSecurity));
            Flyout = new MenuPage(authorizationService);

			// hide the back button
			NavigationPage.SetHasBackButton(this, false);

            // hide the navigation bar
			NavigationPage.SetHasNavigationBar(this, false);

            ((NavigationPage) Detail).Popped += (sender, e) =>
            {
                // Every page popped from Detail is disposed here if it implements IDisposable;
                // other pages are left alone.
                switch (e.Page)
                {
                    case IDisposable disposablePage:
                        disposablePage.Dispose();
                        break;
                }
            };
        }

        /// <summary>
        /// Each pop awaits the previous one and raises Popped, so the handler above disposes every
        /// removed page.
        /// </summary>
        public async Task RemovePagesFromNavigationStack(int pagesToRemoveCount)
        {
            for(int i = 0; i < pagesToRemoveCount; i++)
                await Detail.Navigation.PopAsync(animated: false);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Calls after the first do nothing.
            if (!disposedValue)
            {
                // From the finalizer the pages are not touched, since they may already have been
                // finalized; only the flag is set.
                if (disposing)
                {
                    // Modal pages are not part of the navigation stack, so they are cleaned up explicitly
                    foreach (var modalPage in ((NavigationPage) Detail).Navigation.ModalStack)
                    {
                        switch (modalPage)
                        {
                            case IDisposable disposablePage:
                                disposablePage.Dispose();
                                break;
                        }
                    }

                    // Just as a precaution if something gets pushed by accident
                    foreach (var page in ((NavigationPage) Detail).Navigation.NavigationStack)
                    {
                        switch (page)
                        {
                            case IDisposable disposablePage:
                                disposablePage.Dispose();
                                break;
                        }
                    }

                    // The bit inside of the NavigationPage itself also implements IDisposable
                    var rootPage = ((NavigationPage) Detail).RootPage;
                    switch (rootPage)
                    {
                        case IDisposable disposablePage:
                            disposablePage.Dispose();
                            break;
                    }
                }

                disposedValue = true;
            }
        }

        ~MasterDetailHomePage()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(false);
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
            // Cleanup has already run, so the finalizer need not run.
            GC.SuppressFinalize(this);
        }
    }
}
