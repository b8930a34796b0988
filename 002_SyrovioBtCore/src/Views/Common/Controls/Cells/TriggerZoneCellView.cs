/*
 * Draws one square trigger-zone tile whose label shows its GroupIndex and whose colours show
 * whether that group's bit is set in a shared 32-bit mask. Setting TriggerZones derives
 * StateTriggerZone from bit GroupIndex-1, and a real change of that state, GroupIndex or SwarmZone
 * repaints the tile through RefreshControl. Down and Up gestures on the inner grid dim the tile
 * while it is pressed, and size changes keep the height equal to the width.
 */
using System;
using Xamarin.Forms;
using xf = Xamarin.Forms;

using Syrovio.Bt.Core.Utils;

namespace Syrovio.Bt.Core.Views.Common.Controls.Cells
{
    public class TriggerZoneCellView : MR.Gestures.ContentView
    {
        private MR.Gestures.Grid ControlLayoutGrid;
        private BoxView box;
        private Label lbl;

        /// <summary>
        /// The is pressed.
        /// </summary>
        private bool _isPressed;
        private int _squareSize;
        private int _cornerRadius;
        private int _groupIndex;
        private int _swarmZone;
        private uint _triggerZones;
        /// <summary>
        /// Backs StateTriggerZone; it starts false, so a new tile shows the unselected colours
        /// until a mask with its bit set arrives.
        /// </summary>
        private bool _stateTriggerZones;
        public bool StateTriggerZone {
            get
            {
                return this._stateTriggerZones;
            }
            set
            {
                // Repaints only on a real change, so pushing the same mask to every tile leaves
                // tiles whose bit is unchanged alone.
                if (this._stateTriggerZones != value)
                {
                    this._stateTriggerZones = value;
                    this.RefreshControl();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is pressed.
        /// </summary>
        public bool IsPressed
        {
            get
            {
                return this._isPressed;
            }
            set
            {
                this._isPressed = value;
                // A pressed tile drops to 70% opacity and returns to full opacity on release.
                this.Opacity = this._isPressed ? 0.7 : 1.0;
            }
        }

        public int SquareSize
        {
            get { return this._squareSize; }
            set
            {
                this._squareSize = value;
                this.WidthRequest = this._squareSize;
                this.HeightRequest = this._squareSize;
            }
        }

        public int CornerRad
        {
            get { return _cornerRadius; }
            set
            {
                _cornerRadius = value;
            }
        }


        public int GroupIndex
        {
            get { return this._groupIndex; }
            set
            {
                this._groupIndex = value;
                // The label text changes only here, so a tile has no number until GroupIndex is
                // assigned.
                this.RefreshText();
                this.RefreshControl();
            }
        }

        public int SwarmZone
        {
            get { return this._swarmZone; }
            set
            {
                this._swarmZone = value;
                this.RefreshControl();
            }
        }

        public uint TriggerZones
        {
            get { return this._triggerZones; }
            set
            {
                // _triggerZones starts at 0, so assigning 0 to a new tile does nothing; any other
                // first value is evaluated.
                if (this._triggerZones != value)
                {
                    this._triggerZones = value;
                    // GroupIndex must already be set, because the bit tested is GroupIndex-1:
                    // GroupIndex 3 tests bit 2 of the mask.
                    this.StateTriggerZone = BitUtils.IsBitSet(this._triggerZones, (byte)(this.GroupIndex-1));
                }
            }
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="TriggerZoneCellView"/> class.
        /// </summary>
        public TriggerZoneCellView()
        {
            // SquareSize is still 0 here; assigning SquareSize later updates both size requests.
            HeightRequest = SquareSize;
            WidthRequest = SquareSize;           

            SizeChanged += OnSizeChange;

            ControlLayoutGrid = new MR.Gestures.Grid();
            // Press feedback is wired to the inner grid, which covers the whole tile, rather than
            // to the view itself.
            ControlLayoutGrid.Down += this.OnDown;
            ControlLayoutGrid.Up += this.OnUp;

            box = new BoxView();

            this.lbl = new Label()
            {
                FontSize = 18,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };


            this.ControlLayoutGrid.Children.Add(box);
            // The label is added after the box, so the number is drawn on top of the coloured
            // background.
            this.ControlLayoutGrid.Children.Add(lbl);

            Content = ControlLayoutGrid;
        }

        public void RefreshControl()
        {
            if (this.StateTriggerZone)
            {
                this.box.BackgroundColor = Styles.TriggerZoneSelectedBackgroundColor;
                this.lbl.TextColor = Styles.TriggerZoneSelectedTextColor;
            }
            else
            {
                this.box.BackgroundColor = Styles.TriggerZoneUnselectedBackgroundColor;
                this.lbl.TextColor = Styles.TriggerZoneUnselectedTextColor;
            }
            // When this tile's group equals the swarm zone, its text takes a separate colour that
            // overrides the selected or unselected one, while the background still shows the
            // selection.
            if (this.GroupIndex == this.SwarmZone)
            {
                this.lbl.TextColor = Styles.TriggerZoneSameGroupNrTextColor;
            }
        }

        public void RefreshText()
        {
            this.lbl.Text = this.GroupIndex.ToString();
        }

        private void OnSizeChange(System.Object sender, EventArgs e)
        {
            // maintain a square like container
            if (Width != SquareSize)
            {
                // Height follows the actual width, so a tile stretched by its parent layout stays
                // square.
                HeightRequest = this.Width;
            }
        }

        void OnDown(object sender, MR.Gestures.DownUpEventArgs e)
        {
            this.IsPressed = true;
        }


        void OnUp(object sender, MR.Gestures.DownUpEventArgs e)
        {
            this.IsPressed = false;
        }
    }
}
