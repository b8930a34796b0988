/*
 * Code-behind for the online services page: it builds the page from its XAML, then binds it to the
 * view model passed in.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Graphics;
using Syrovio.T4TField.Maui;
using Syrovio.T4TField.Maui.Resources;
using CommunityToolkit.Maui;
using CommunityToolkit.Maui.Views;
using Syrovio.T4TField.Maui.Contracts;
using Syrovio.T4TFieldBackend;
using Syrovio.TFTBackend;
using Microsoft.Maui.Controls;
namespace Syrovio.T4TField.Maui.Pages.OnlineService;

public partial class OnlineServicesView : BaseView
    {
        /// <summary>
        /// The view model is a constructor parameter, so each page uses whichever instance its
        /// creator supplies.
        /// </summary>
        public OnlineServicesView(OnlineServicesViewModel onlineServicesViewModel)
        {
            this.InitializeComponent();

            BindingContext = onlineServicesViewModel;
        }
    }
