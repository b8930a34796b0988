/*
 * Keeps a table of colors keyed by enum values and fills it with defaults when constructed.
 * Callers read colors through GetColor, which returns Transparent for any key not in the table.
 * They override colors through ReplaceColors, which changes only keys that already exist, so the
 * default set fixes which keys can ever hold a color.
 */
using Syrovio.Bt.Core.Models.Enums;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.Models.App
{
    public class AppStyle
    {
        /// <summary>
        /// Keys are boxed enums, and boxed enums are equal only when both type and value match, so
        /// a lookup with another enum type's same number finds nothing.
        /// </summary>
        private readonly Dictionary<Enum, Color> _colorDictionary = new Dictionary<Enum, Color>(); 

        public AppStyle()
        {
            LoadDefaultValue();
        }
        /// <summary>
        /// Add throws ArgumentException on a duplicate key, so calling this again on an instance
        /// the constructor already filled fails at the first entry.
        /// </summary>
        public void LoadDefaultValue()
        {
            _colorDictionary.Add(StyleColors.BrandMainColor, Color.FromRgb(0xE9, 0x5B, 0x0D));
            _colorDictionary.Add(StyleColors.BrandSecondaryColor, Color.White);

            _colorDictionary.Add(StyleColors.WindowBackgroundColor, Color.White);
            _colorDictionary.Add(StyleColors.MainMenuBackgroundColor, Color.White);

            // MultiplyAlpha(0.95) scales an opaque color's alpha, so the result is 95% opaque.
            _colorDictionary.Add(StyleColors.DialogBackgroundColor, Color.FromRgb(0xC0, 0xC0, 0xC0).MultiplyAlpha(0.95));
            _colorDictionary.Add(StyleColors.LvTvBackgroundColor, Color.White);
            _colorDictionary.Add(StyleColors.ExpandedCellBackgroundColor, Color.FromRgb(0xC0, 0xC0, 0xC0).MultiplyAlpha(0.95));
            _colorDictionary.Add(StyleColors.LvTvLineSeparatorColor, Color.FromRgb(0x80, 0x80, 0x80));
            
            _colorDictionary.Add(StyleColors.NavigationBarTextColor, Color.Black);
            _colorDictionary.Add(StyleColors.NavigationBarTintColor, Color.FromRgb(0xE9, 0x5B, 0x0D));
            _colorDictionary.Add(StyleColors.NavigationBarBackground, Color.White);
            
            _colorDictionary.Add(StyleColors.TabBarSelectedTabTintColor, Color.FromRgb(0xE9, 0x5B, 0x0D));
            _colorDictionary.Add(StyleColors.TabBarUnselectedTabTintColor, Color.DarkGray);
            _colorDictionary.Add(StyleColors.TabBarBackGround, Color.WhiteSmoke);

            _colorDictionary.Add(StyleColors.ToolBarTextColor, Color.White);
            _colorDictionary.Add(StyleColors.ToolBarTintColor, Color.White);
            _colorDictionary.Add(StyleColors.ToolBarBackground, Color.FromRgb(0x20, 0x20, 0x20));

            _colorDictionary.Add(StyleColors.ConnectionStatusIndicatorBackground_OffLine, Color.Red);
            // An alpha factor of 0.8 leaves this color 80% opaque; the demo and online entries
            // below use 0.5.
            _colorDictionary.Add(StyleColors.ConnectionStatusIndicatorColor_OffLine, Color.FromRgb(0xFF, 0xFF, 0xFF).MultiplyAlpha(.8));

            _colorDictionary.Add(StyleColors.ConnectionStatusIndicatorBackground_Demo, Color.Yellow); 
            _colorDictionary.Add(StyleColors.ConnectionStatusIndicatorColor_Demo, Color.FromRgb(0xFF, 0xFF, 0xFF).MultiplyAlpha(.5));

            _colorDictionary.Add(StyleColors.ConnectionStatusIndicatorBackground_OnLine, Color.FromRgb(0x20, 0xBD, 0x42));
            _colorDictionary.Add(StyleColors.ConnectionStatusIndicatorColor_OnLine, Color.FromRgb(0xFF, 0xFF, 0xFF).MultiplyAlpha(.5));


            _colorDictionary.Add(StyleColors.ControlTextColor, Color.Black);
            _colorDictionary.Add(StyleColors.ControlTintColor, Color.FromRgb(0xE9, 0x5B, 0x0D));
            _colorDictionary.Add(StyleColors.ControlBackgroundColor, Color.WhiteSmoke);

            _colorDictionary.Add(StyleColors.ButtonTextColor, Color.FromRgb(0xE9, 0x5B, 0x0D));
            _colorDictionary.Add(StyleColors.ButtonDisabledTextColor, Color.SlateGray);
            _colorDictionary.Add(StyleColors.ButtonTintColor, Color.FromRgb(0xE9, 0x5B, 0x0D));
        }

        /// <summary>
        /// A key that was never added yields Transparent instead of throwing, so a missing entry
        /// draws invisibly.
        /// </summary>
        public Color GetColor(Enum key)
        {
            if (!_colorDictionary.ContainsKey(key))
            {
                return Color.Transparent;
            }
            return _colorDictionary[key];
        }

        /// <summary>
        /// Unknown keys return false and are not added; for an existing key the read-back
        /// comparison matches the value just stored.
        /// </summary>
        private bool SetColor(Enum key, Color color)
        {
            if (!_colorDictionary.ContainsKey(key))
            {
                return false;
            }
            _colorDictionary[key] = color;
            return _colorDictionary[key] == color;
        }

        /// <summary>
        /// Pairs are applied in list order, so a later pair for the same key wins; pairs for
        /// unknown keys are skipped because the result of SetColor is discarded.
        /// </summary>
        public void ReplaceColors(IList<(Enum key, Color newColor)> newColors)
        {
            foreach (var color in newColors)
            {
                SetColor(color.key, color.newColor);
            }

        }

    }
}
