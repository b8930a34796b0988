/*
 * Wraps a Commissioning record as a selectable list item, deriving its icon, name and date once at
 * construction and passing the select and click callbacks to the base class.
 */
#region Using Directives

using System;
using Syrovio.Xamarin.Core.ControllerCommunication;
using Syrovio.Xamarin.Core.Converters;
using Syrovio.Xamarin.Core.Models.App;
using Syrovio.Xamarin.Core.ViewModels.Common;

#endregion

namespace Syrovio.Xamarin.Core.ViewModels
{
	public class CommissioningViewModel : ListItemViewModel
	{
        #region Constructors

        public CommissioningViewModel (Commissioning commissioning, 
									   Action<ListItemViewModel> selectItemAction,
									   Action<ListItemViewModel> clickItemAction) : base(selectItemAction, clickItemAction)
		{
            // The icon source comes from converting the controller type with no target type,
            // parameter or culture.
            ItemIconSource = (string)new ControllerTypeToCommissioningImageValueConverter().Convert(commissioning.Type, null, null, null);
            Commissioning = commissioning;

            // For example, Id 7 and controller name "Pump" give "7 - Pump".
            Name = commissioning.Id + " - " + commissioning.ControllerInfo.Name;
            Date = commissioning.LastModified;
        }

        #endregion

        #region Properties

        public Commissioning Commissioning { get; }

        public DateTime Date { get; private set; }

        /// <summary>
        /// Read from the record on each access, whereas Name and Date are copied only once.
        /// </summary>
        public ControllerType Type { get { return Commissioning.Type; } }
		
		#endregion
	}
}
