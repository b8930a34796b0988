/*
 * Shows the notification strings that the caller passes in through Parameter, with a flag and a
 * localized text for when the list is empty.
 */
using System.Collections.Generic;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.ViewModels.Common;

namespace Syrovio.Bt.Core.ViewModels
{
    internal class NotificationInfoViewModel : ConnectionBaseViewModel
    {
        public NotificationInfoViewModel()
        {
            Title = AppResources.ControllerStatus;
        }

        /// <summary>
        /// Casts ClassParameter directly, so it throws if the parameter is of another type or
        /// missing.
        /// </summary>
        public List<string> NotificationList => ((Parameter) ClassParameter).NotificationList;

        public string NoItemsAvailableText => AppResources.NoErrorAndNotificationsPresent;
        /// <summary>
        /// True only for an empty list; a null list throws here.
        /// </summary>
        public bool NoItemsAvailable => NotificationList.Count == 0;


        public class Parameter : BaseViewModelParameter
        {
            public Parameter(bool isModal) : base(isModal)
            {
            }

            public List<string> NotificationList { get; set; }
        }
    }
}
