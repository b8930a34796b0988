/*
 * Lists notification strings handed in through its Parameter and reports whether that list is
 * empty, so the view can show a fallback text instead.
 */
using Syrovio.Xamarin.Core.Application.Core;
using Syrovio.Xamarin.Core.Resources;
using Syrovio.Xamarin.Core.ViewModels.Common;
using System.Collections.Generic;

namespace Syrovio.Xamarin.Core.ViewModels
{
    class NotificationInfoViewModel : ConnectionBaseViewModel
    {
        #region constructor
        public NotificationInfoViewModel()
        {
            Title = AppResources.ControllerStatus;
        }
        #endregion

        /// <summary>
        /// Hard cast of ClassParameter, so the view model must be opened with this Parameter type
        /// and a set NotificationList; NoItemsAvailable reads its Count.
        /// </summary>
        public List<string> NotificationList
        {
            get { return ((Parameter)ClassParameter).NotificationList; }
        }

        public string NoItemsAvailableText
        {
            get { return AppResources.NoErrorAndNotificationsPresent; }
        }

        public bool NoItemsAvailable
        {
            get { return NotificationList.Count == 0; }
        }

        public class Parameter : BaseViewModelParameter
        {
            public Parameter(bool isModal)
                :base(isModal)
            {
            }

            public List<string> NotificationList { get; set; }
        }
    }
}
