/*
 * Models a scene that holds four light levels and four tunable-white levels. The two arrays are
 * stored as text blobs through their string companion columns.
 */
using Syrovio.Bt.Core.Helpers;
using SQLiteNetExtensions.Attributes;
using System;

namespace Syrovio.Bt.Core.Models.App
{


    public class SceneGroupcast : SceneBase
    {
        /// <summary>
        /// Both constructors call this, so the arrays always start as four zeroed entries that
        /// SetContent and Clone copy into.
        /// </summary>
        private void Init()
        {
            FadeInTimeInS = 0;
            TwLevels = new ushort[4];
            LightLevels = new byte[4];
        }
        public SceneGroupcast()
        {
            Init();
        }

        public SceneGroupcast(bool isControllerScene) : base(isControllerScene)
        {
            Init();
        }

        public byte FadeInTimeInS { get; set; }

        /// <summary>
        /// SQLiteNetExtensions serialises the array into TwLevelsBlobbed, which is the value
        /// actually stored. LightLevels works the same way with LightLevelsBlobbed.
        /// </summary>
        [TextBlob(nameof(TwLevelsBlobbed))]
        public ushort[] TwLevels { get; set; }

        public string TwLevelsBlobbed { get; set; }

        [TextBlob(nameof(LightLevelsBlobbed))]
        public byte[] LightLevels { get; set; }

        public string LightLevelsBlobbed { get; set; }

        /// <summary>
        /// Copies into the existing arrays rather than replacing them. A null source or one longer
        /// than the target makes CopyTo throw, which is logged and rethrown. The light levels are
        /// copied first, so they may already have changed when the tunable-white copy fails.
        /// </summary>
        public void SetContent(byte[] lightLevels, ushort[] twLevels)
        {
            try
            {
                lightLevels.CopyTo(LightLevels, 0);
                twLevels.CopyTo(TwLevels, 0);
            }
            catch (Exception e)
            {
                Logger.Current.Exception("Scene set content failed", e);
                throw;
            }
        }

        /// <summary>
        /// Copies the array contents into the clone's own arrays, so the two scenes share no
        /// arrays. The clone is built with the parameterless constructor, so its IsControllerScene
        /// keeps the default value.
        /// </summary>
        public SceneGroupcast Clone()
        {
            var scene = new SceneGroupcast()
            {
                Id = Id,
                Name = Name,
                Index = Index,
                ControllerId = ControllerId,
                FadeInTimeInS = FadeInTimeInS
            };
            LightLevels.CopyTo(scene.LightLevels, 0);
            TwLevels.CopyTo(scene.TwLevels, 0);
            return scene;
        }
    }
}
