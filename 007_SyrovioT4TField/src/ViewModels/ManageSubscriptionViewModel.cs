/*
 * Shows the user's current plan and lists the store products they can buy. On Start,
 * ManageSubscriptionViewModel restores purchases, sets the status, colour and description from
 * active subscriptions or purchased credits, and then loads store products into Packages. Each
 * PackageDetailViewModel in Packages holds a callback back to OnPurchaseCommandAsync, which buys
 * the product and recomputes the status. Both view models read the purchase service's product and
 * purchase lists, so the service must be refreshed or restored before those lists are read.
 */
using System;
using System.Linq;
using System.Windows.Input;
using System.Collections.ObjectModel;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using Syrovio.TFTBackend;
using Syrovio.TFTBackend.InAppPurchaseService.Contracts;
using Syrovio.T4TField.Contracts;
using Syrovio.T4TField.Resources;
using Syrovio.TFTBackend.InAppPurchaseService.Data;
using Xamarin.Forms;
using System.Threading.Tasks;

namespace Syrovio.T4TField.ViewModels
{
    /// <summary>
    /// List item for one store product. Its display fields are set once in the constructor and are
    /// not updated afterwards.
    /// </summary>
    public class PackageDetailViewModel : ListPurchaseViewModel
    {
        #region Constructors

        /// <summary>
        /// Constructor with product
        /// </summary>
        public PackageDetailViewModel( BillingProduct product, Func<ListPurchaseViewModel, Task> clickPurchaseAction ) : base( clickPurchaseAction )
        {
            this.Product = product;
            // IInfoUtils is resolved from the MvvmCross container here rather than injected, so it
            // must be registered before any item is built.
            this.Name = Mvx.Resolve<IInfoUtils>().GetInAppBillingProductName( product.InAppBillingProduct.Name );
            this.Description = product.InAppBillingProduct.Description;
            this.Price = product.InAppBillingProduct.LocalizedPrice;
            this.Currency = product.InAppBillingProduct.CurrencyCode;
            this.PurchaseText = GetPurchaseText( product );
        }

        #endregion

        #region Properties

        /// <summary>
        /// Item product
        /// </summary>
        public BillingProduct Product { get; private set; }

        #endregion

        #region Get/Update Methods

        /// <summary>
        /// Obtain text for purchase button
        /// </summary>
        private string GetPurchaseText( BillingProduct product )
        {
            // The text is the localized price, a line break, then an action word. An InAppPurchase
            // gets the lowercased BuyNow resource and a Subscription gets SubscribeNow. Any other
            // item type gets only the price and the line break.
            var sb = new System.Text.StringBuilder();
            sb.Append( product.InAppBillingProduct.LocalizedPrice );
            sb.Append( Environment.NewLine );

            if ( product.ItemType == Plugin.InAppBilling.Abstractions.ItemType.InAppPurchase )
            {
                sb.Append( AppResources.F_ManageSubscriptionBuyNow.ToLower() );
            }
            else if ( product.ItemType == Plugin.InAppBilling.Abstractions.ItemType.Subscription )
            {
                sb.Append( AppResources.F_ManageSubscriptionSubscribeNow.ToLower() );
            }

            return sb.ToString();
        }

        #endregion
    }
    /// <summary>
    /// View model for manage subscription
    /// </summary>
    public class ManageSubscriptionViewModel : ConnectionBaseViewModel
    {
        #region Attributes

        private readonly IInAppPurchaseService _purchaseService;
        private readonly ILocalizationInfo _localizationInfo;
        private readonly IInfoUtils _infoUtils;
        /// <summary>
        /// Backing fields for the bound status properties; their setters raise change notifications
        /// so the view refreshes.
        /// </summary>
        private string subscriptionDescription;
        private string subscriptionStatus;
        private Color subscriptionStatusColor;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public ManageSubscriptionViewModel( IInAppPurchaseService purchaseService, ILocalizationInfo localizationInfo, IInfoUtils infoUtils )
        {
            // set title for navigation bar
            Title = AppResources.F_ManageCredits;

            _purchaseService = purchaseService;
            _localizationInfo = localizationInfo;
            _infoUtils = infoUtils;

            // Refresh is an async MvvmCross command that awaits the product reload; the terms
            // command is a synchronous Xamarin.Forms Command.
            RefreshCommand = new MvxAsyncCommand( OnRefreshCommand );
            OpenTermsAndConditions = new Command( OnOpenTermsAndConditions );

            // initialize products
            Packages = new ObservableCollection<PackageDetailViewModel>();
        }

        #endregion

        #region Properties

        /// <summary>
        /// The private setter keeps one collection instance for the view to bind to;
        /// RefreshProducts clears and refills it in place.
        /// </summary>
        public ObservableCollection<PackageDetailViewModel> Packages { get; private set; }

        public IMvxCommand RefreshCommand { get; set; }

        public ICommand OpenTermsAndConditions { get; set; }

        /// <summary>
        /// Hides the base property and casts the stored parameter to Parameter. A parameter of
        /// another type throws InvalidCastException on read, while null stays null.
        /// </summary>
        public new Parameter ClassParameter
        {
            get { return ( Parameter ) base.ClassParameter; }
        }

        public string SubscriptionManageText
        {
            get
            {
                // Android uses the Google resource and every other platform uses the Apple one;
                // the store name fills the first placeholder in either.
                if ( Device.RuntimePlatform == Device.Android )
                {
                    return string.Format( AppResources.F_ManageSubscriptionRenew_Google, _infoUtils.GetStoreName() );
                }
                else
                {
                    return string.Format( AppResources.F_ManageSubscriptionRenew_Apple, _infoUtils.GetStoreName() );
                }
            }
        }

        public string SubscriptionRenewText
        {
            get
            {
                // Computed on every read and never announced through RaisePropertyChanged, so it
                // only reflects the store name at binding time.
                return string.Format( AppResources.F_ManageSubscriptionManage, _infoUtils.GetStoreName() );
            }
        }

        public string SubscriptionDescription
        {
            get
            {
                return this.subscriptionDescription;
            }
            set
            {
                this.subscriptionDescription = value;
                RaisePropertyChanged( "SubscriptionDescription" );
            }
        }

        public string SubscriptionStatus
        {
            get
            {
                return this.subscriptionStatus;
            }
            set
            {
                this.subscriptionStatus = value;
                RaisePropertyChanged( "SubscriptionStatus" );
            }
        }

        public Color SubscriptionStatusColor
        {
            get
            {
                return this.subscriptionStatusColor;
            }
            set
            {
                this.subscriptionStatusColor = value;
                RaisePropertyChanged( "SubscriptionStatusColor" );
            }
        }

        #endregion

        #region Initialize ViewModel

        /// <summary>
        /// Start event
        /// </summary>
        public override async void Start()
        {
            // Purchases are restored before UpdatePuchaseView so the status reflects restored
            // purchases, and the status is set before the slower product refresh. Start is async
            // void, so callers cannot await it. RestorePurchases and RefreshProducts log their own
            // exceptions, but UpdatePuchaseView does not catch any.
            base.Start();
            await RestorePurchases();
            UpdatePuchaseView();
            await RefreshProducts();
        }

        #endregion

        #region Commands

        /// <summary>
        /// Open terms and conditions
        /// </summary>
        private void OnOpenTermsAndConditions()
        {
            // Navigates to PrivacyAgreementViewModel with no parameter.
            ShowViewModel<PrivacyAgreementViewModel>( null );
        }

        /// <summary>
        /// Refresh information
        /// </summary>
        private async Task OnRefreshCommand()
        {
            await RefreshProducts();
        }

        #endregion

        #region Product Methods

        /// <summary>
        /// Refresh products on purchase service
        /// </summary>
        private async Task RefreshProducts()
        {
            try
            {
                // force refresh of store products
                await _purchaseService.RefreshProductsAsync();
                
                // Clearing happens only after RefreshProductsAsync succeeds, so the old list stays
                // visible during the store call. In-app products are added first, then
                // subscriptions, and Select is lazy, so each item is built inside the foreach.
                Packages.Clear();

                // in apps
                var inapps = _purchaseService.GetAvailableInApps().Select( p => new PackageDetailViewModel( p, OnPurchaseCommandAsync ) );

                foreach ( var item in inapps )
                {
                    Packages.Add( item );
                }

                // subscriptions
                var subscriptions = _purchaseService.GetAvailableSubscriptions().Select( p => new PackageDetailViewModel( p, OnPurchaseCommandAsync ) );

                foreach ( var item in subscriptions )
                {
                    Packages.Add( item );
                }
            }
            catch ( Exception ex )
            {
                // Any failure, including one partway through adding items, leaves Packages empty
                // rather than half-filled.
                Logger.Exception( "ManageSubscriptionViewModel.RefreshProducts", ex );
                Packages.Clear();
            }
        }

        /// <summary>
        /// Restore purchase to obtain if user has available packages
        /// </summary>
        private async Task RestorePurchases()
        {
            try
            {
                await _purchaseService.RestorePurchasesAsync();
            }
            catch ( Exception ex )
            {
                // The error is only logged, so Start continues with whatever purchase data the
                // service already holds.
                Logger.Exception( "ManageSubscriptionViewModel.RestorePurchases", ex );
            }
        }

        /// <summary>
        /// Update purchase view
        /// </summary>
        private void UpdatePuchaseView()
        {
            // A subscription takes precedence over credits, and only the first active subscription
            // is described even when several exist.
            if ( _purchaseService.GetActivePurchasedSubscriptions().Count() > 0 )
            {
                // user has active subscriptions so show it
                SubscriptionStatus = AppResources.F_ManageSubscriptionActive;
                SubscriptionStatusColor = Styles.SyrovioColor;

                var purchase = _purchaseService.GetActivePurchasedSubscriptions().First();

                // Days is the fallback for any unit not matched by the switch.
                var subscriptionUnit = AppResources.F_Days;
                switch ( purchase.SubscriptionUnit )
                {
                    case InAppSubscriptionUnitEnum.Day:
                        subscriptionUnit = AppResources.F_Days;
                        break;
                    case InAppSubscriptionUnitEnum.Week:
                        subscriptionUnit = AppResources.F_Weeks;
                        break;
                    case InAppSubscriptionUnitEnum.Month:
                        subscriptionUnit = AppResources.F_Months;
                        break;
                    case InAppSubscriptionUnitEnum.Year:
                        subscriptionUnit = AppResources.F_Years;
                        break;
                }

                // The "D" format is the long date pattern of the culture returned by
                // ILocalizationInfo.
                var estimatedExpDateString = purchase.GetEstimatedExpirationDate().ToString( "D", _localizationInfo.GetCurrentCultureInfo() );

                // For example, quantity 3 with unit Month fills the first line with 3 and the
                // lowercased Months text. A line break and the expiration sentence follow it.
                var subscriptionInfo1Text = string.Format( AppResources.F_ManageSubscriptionSubscriptionInfo1, purchase.SubscriptionQuantity, subscriptionUnit.ToLower() );
                subscriptionInfo1Text += Environment.NewLine;
                var subscriptionInfo2Text = string.Format( AppResources.F_ManageSubscriptionSubscriptionInfo2, estimatedExpDateString );

                SubscriptionDescription = subscriptionInfo1Text + subscriptionInfo2Text;
            }
            else if ( _purchaseService.GetActivePurchasedInApps().Count() > 0 )
            {
                // user has credits purchased so show credits
                SubscriptionStatus = AppResources.F_ManageSubscriptionActive;
                SubscriptionStatusColor = Styles.SyrovioColor;

                // accumulate available credits
                int availableCredits = 0;

                var purchases = _purchaseService.GetActivePurchasedInApps();
                foreach ( var purchase in purchases )
                {
                    // Only positive balances are summed: purchases holding 5, 0 and 10 credits
                    // give 15. A purchase with a non-positive balance still marks the status
                    // active.
                    if ( purchase.AvailableCredits > 0 )
                    {
                        availableCredits += purchase.AvailableCredits;
                    }
                }

                SubscriptionDescription = string.Format( AppResources.F_ManageSubscriptionInAppInfo, availableCredits );
            }
            else
            {
                // user did not have active plans
                SubscriptionStatus = AppResources.F_ManageSubscriptionInactive;
                // No active subscription or in-app purchase: gray inactive status and the generic
                // description.
                SubscriptionStatusColor = Styles.DarkGray;
                SubscriptionDescription = AppResources.F_ManageSubscriptionDescription;
            }
        }

        /// <summary>
        /// Purchase the selected product
        /// </summary>
        private async Task OnPurchaseCommandAsync( ListPurchaseViewModel listPurchaseViewModel )
        {
            // The cast holds for items built by RefreshProducts, which are always
            // PackageDetailViewModel. If MakePurchaseAsync throws, the exception reaches the
            // caller and the status is not recomputed.
            var product = (( PackageDetailViewModel ) listPurchaseViewModel).Product;
            await _purchaseService.MakePurchaseAsync( product.InAppBillingProduct.ProductId, product.ItemType );
            UpdatePuchaseView();
        }

        #endregion
    }

    /// <summary>
    /// Navigation parameter that passes modality to the base class and carries an optional OnClose
    /// callback.
    /// </summary>
    public class Parameter : BaseViewModelParameter
    {
        public Parameter( bool isModal ) : base( isModal )
        {
        }

        public Action OnClose { get; set; }
    }
}
