/*
 * Wraps a Scene with one light level and one TW level for a list row. Each setter writes to the
 * model and raises a change only when the value differs. Unlike the groupcast row, this row always
 * shows the light ball, so its scene-ID button is never shown.
 */
using Syrovio.Bt.Core.Models.App;
using Syrovio.Bt.Core.ViewModels.Common;
using System;

namespace Syrovio.Bt.Core.ViewModels.HomeTabs
{
    public class SceneViewModel : ListItemViewModel
    {
        public SceneViewModel(Scene scene, Action<ListItemViewModel> selectItemAction, Action<ListItemViewModel> clickItemAction) 
            : base(selectItemAction, clickItemAction)
        {
            Scene = scene;
        }

        public Scene Scene { get; }

        public override string Name
        {
            get
            {
                return Scene.Name;
            }
            set
            {
                if (Scene.Name != value)
                {
                    Scene.Name = value;
                    RaisePropertyChanged();
                }
            }
        }

        public byte LightLevel
        {
            get
            {
                return Scene.LightLevel;
            }
            set
            {
                if (Scene.LightLevel != value)
                {
                    Scene.LightLevel = value;
                    RaisePropertyChanged();
                }
            }
        }

        public ushort TwLevel
        {
            get
            {
                return Scene.TwLevel;
            }
            set
            {
                if (Scene.TwLevel != value)
                {
                    Scene.TwLevel = value;
                    RaisePropertyChanged();
                }
            }
        }

        public bool IsControllerScene
        {
            get
            {
                return Scene.IsControllerScene;
            }
        }

        /// <summary>
        /// True for non-controller scenes; controller scenes show the button only in the admin app.
        /// </summary>
        public bool ShowMoreButton
        {
            get
            {
                return !IsControllerScene || (Syrovio.IsAdminApp && IsControllerScene);
            }
        }

        public bool IsLightBallVisible
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Always false, because IsLightBallVisible is always true.
        /// </summary>
        public bool IsSceneIdButtonVisible
        {
            get
            {
                return (Syrovio.IsAdminApp && !IsLightBallVisible);
            }
        }
    }
}
