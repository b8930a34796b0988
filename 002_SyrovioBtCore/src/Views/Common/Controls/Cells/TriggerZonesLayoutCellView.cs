/*
 * Lays out twenty TriggerZoneCellView tiles in a five-by-four grid and keeps them in step with two
 * bindable values, a swarm zone number and a 32-bit trigger-zone mask. A change to either property
 * is copied to all twenty tiles, and a tap on a tile flips that tile's bit in the mask, which then
 * reaches every tile again through the same change handler. Because TriggerZones binds two-way by
 * default, taps also flow back to the bound source.
 */
using System;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.Views.Common.Controls.Cells
{
    public class TriggerZonesLayoutCellView : ContentView
    {
        public static readonly BindableProperty SwarmZoneProperty =
          BindableProperty.Create(nameof(SwarmZone), typeof(byte), typeof(TriggerZonesLayoutCellView), (byte)1, BindingMode.OneWay, propertyChanged: (bindable, oldValue, newValue) =>
          {
              var control = (TriggerZonesLayoutCellView)bindable;
              // This handler fires only after construction, when the array already holds all
              // twenty tiles.
              for (int i = 0; i < 20; i++)
              {
                  control.TriggerZoneViews[i].SwarmZone = (byte)newValue;

              }
          });


        public byte SwarmZone
        {
            get { return (byte)GetValue(SwarmZoneProperty); }
            set { SetValue(SwarmZoneProperty, value); }
        }

        /// <summary>
        /// Defaults to all bits set, so every tile starts selected; tiles read only bits 0 to 19.
        /// </summary>
        public static readonly BindableProperty TriggerZonesProperty =
          BindableProperty.Create(nameof(TriggerZones), typeof(uint), typeof(TriggerZonesLayoutCellView), 0xFFFFFFFFu, BindingMode.TwoWay, propertyChanged: (bindable, oldValue, newValue) =>
          {
              var control = (TriggerZonesLayoutCellView)bindable;
              for (int i = 0; i < 20; i++)
              {
                  control.TriggerZoneViews[i].TriggerZones = (uint)newValue;

              }
          });


        public uint TriggerZones
        {
            get { return (uint)GetValue(TriggerZonesProperty); }
            set { SetValue(TriggerZonesProperty, value); }
        }


        private double _rad;
        TriggerZoneCellView[] TriggerZoneViews;
        public TriggerZonesLayoutCellView()
        {
            _rad = 12;
            // The array slot for each tile is its GroupIndex minus one.
            TriggerZoneViews = new TriggerZoneCellView[20]; 
            CreateLayout();
        }

        private void CreateLayout()
        {
            var ColumnDefs = new ColumnDefinitionCollection();
            for (int i = 0; i < 5; i ++ )

            {
                ColumnDefs.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            }
             
            var RowDefs = new RowDefinitionCollection();
            for (int i = 0; i < 4; i++)

            {
                RowDefs.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            }

            Grid grid = new Grid
            {
                ColumnDefinitions = ColumnDefs,
                RowDefinitions = RowDefs,
                RowSpacing = 5,
                ColumnSpacing = 5,
            };

            for (int rowIndex = 0; rowIndex < 4; rowIndex++)
            {
                for (int colIndex = 0; colIndex < 5; colIndex++)
                {
                    
                    // Groups are numbered row by row from 1: row 2, column 3 gives 2*5+3+1 = 14,
                    // stored in slot 13.
                    var groupIndex = (byte)(rowIndex * 5 + colIndex + 1);
                    
                    // GroupIndex is assigned before TriggerZones in this initializer, which the
                    // tile needs to pick its bit; the current property values are copied in
                    // directly because the change handlers do not fire for defaults.
                    TriggerZoneViews[groupIndex - 1] = new TriggerZoneCellView()
                    {
                        SquareSize = 48,
                        CornerRad = (int)_rad,
                        GroupIndex = groupIndex,
                        SwarmZone = this.SwarmZone,
                        TriggerZones = this.TriggerZones,
                    };
                    TriggerZoneViews[groupIndex - 1].Tapped += OnTapped;

                    grid.Children.Add(TriggerZoneViews[groupIndex - 1], colIndex, rowIndex);

                    // Group 20 is the last cell of the last row, so this exit coincides with the
                    // loops ending.
                    if (groupIndex >= 20)
                    {
                        break;
                    }
                }
            }

            this.Content = grid;
        }

        private void OnTapped(System.Object sender, MR.Gestures.TapEventArgs e)
        {
            var groupIndex = ((TriggerZoneCellView)sender).GroupIndex - 1;
            // Tapping tile 14 toggles bit 13; setting the property runs the change handler, which
            // sends the new mask to all tiles so only tile 14 changes colour.
            this.TriggerZones = Utils.BitUtils.ToggleBit(this.TriggerZones, (byte)groupIndex);
        }
    }
}
