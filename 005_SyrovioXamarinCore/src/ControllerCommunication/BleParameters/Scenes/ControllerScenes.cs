/*
 * Keeps the controller's 24 scene slots in step with a cached dictionary of app scenes. Names are
 * one string parameter per slot, and values sit in six 16-byte pages of four slots each. A
 * metadata parameter carries a presence bit per slot and a version number. Loading compares that
 * version with the cached Version and then either reads names and pages or rebuilds the page
 * buffers from the cache; add and delete write to the controller and then re-read metadata. Only
 * the dictionary, as a JSON string, and Version are persisted.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Xamarin.Core.Models.App;
using SQLite;

namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Scenes
{
    public class ControllerScenes
    {
        public const int MaxScenesNumber = 24;
        public const int MaxScenesPages = 6;
        public const int ScenesXPage = 4;

        [Ignore]
        [IgnoreDataMember]
        [JsonIgnore]
        public List<PcsParameter<string>> SceneNames { get; } = new List<PcsParameter<string>>();

        [JsonIgnore]
        [IgnoreDataMember]
        [Ignore]
        public List<ScenesDataPage> ScenePages { get; } = new List<ScenesDataPage>();

        /// <summary>
        /// Every hardware parameter is created up front: the names for slots 0 to 23 use
        /// consecutive property ids starting at SceneName0, and pages 0 to 5 come from the factory.
        /// </summary>
        public ControllerScenes(IParameterFactory parameterFactory)
        {
            ParameterFactory = parameterFactory;

            for (var i = 0; i < MaxScenesNumber; i++)
            {
                var sceneName = ParameterFactory.CreateParameter(ScenesPropertyIds.SceneName0 + (byte)i, string.Empty);
                SceneNames.Add(sceneName);
            }

            for (var i = 0; i < MaxScenesPages; i++)
            {
                var scenePage = ParameterFactory.CreateControllerScenesPageDataParameter((byte)i);
                ScenePages.Add(scenePage);
            }

            ScenesMetadata = ParameterFactory.CreateScenesMetadataParameter();
            DeleteSceneParameter = ParameterFactory.CreateParameter<byte>(ScenesPropertyIds.DeleteScene);

            // The property has no initializer, so at this point the dictionary always starts out
            // empty.
            if (ControllerScenesList == null)
            {
                ControllerScenesList = new Dictionary<int, Models.App.Scene>();
            }
        }

        [Ignore]
        [JsonIgnore]
        [IgnoreDataMember]
        public ScenesMetadataParameter ScenesMetadata { get; }

        [Ignore]
        [JsonIgnore]
        [IgnoreDataMember]
        private IParameterFactory ParameterFactory { get; }

        [Ignore]
        [JsonIgnore]
        [IgnoreDataMember]
        public PcsParameter<byte> DeleteSceneParameter { get; }

        [DataMember]
        public string ControllerScenesListString { get; set; }

        [DataMember]
        public int Version { get; set;}

        /// <summary>
        /// The parameter lists stay empty and the parameter properties stay null;
        /// ControllerScenesList stays null until OnDeserialized sets it.
        /// </summary>
        public ControllerScenes()
        {
        }

        /// <summary>
        /// forceUpdate is passed on to GetAsync, and the controller's version then overwrites the
        /// persisted Version.
        /// </summary>
        private async Task UpdateMetaData(bool forceUpdate)
        {
            await ScenesMetadata.GetAsync(forceUpdate);
            Version = ScenesMetadata.Version;
        }

        /// <summary>
        /// Rebuilds the dictionary from the JSON string that OnSerializing wrote, so the string and
        /// the dictionary stay in step.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            ControllerScenesList = JsonConvert.DeserializeObject<Dictionary<int, Models.App.Scene>>(ControllerScenesListString);
        }

        [OnSerializing]
        protected void OnSerializing(StreamingContext context)
        {
            ControllerScenesListString = JsonConvert.SerializeObject(ControllerScenesList);
        }

        [JsonIgnore]
        public Dictionary<int, Models.App.Scene> ControllerScenesList { get; private set; }

        /// <summary>
        /// Only slots whose presence bit is set are decoded. For example, slot 9 comes from page 2
        /// (9/4), record 1 (9%4), which is page bytes 4 to 7.
        /// </summary>
        private Dictionary<int, Models.App.Scene> GetListAvailableScenes()
        {
            Dictionary<int, Models.App.Scene> controllerScenesList = new Dictionary<int, Models.App.Scene>();
            for (var i = 0; i < ControllerScenes.MaxScenesNumber; i++)
            {
                if (ScenesMetadata.IsScenePresent(i))
                {
                    var controllerSceneData = new ControllerSceneData(ScenePages[i / 4].Data, i % 4);
                    controllerScenesList.Add(i, new Models.App.Scene
                    {
                        Name = SceneNames[i].Value,
                        Index = (byte)i,
                        IsControllerScene = true,
                        LightLevel = controllerSceneData.LightLevel,
                        TwLevel = (ushort)controllerSceneData.ColorTemperatureKelvin
                    });
                }
            }

            return controllerScenesList;
        }

        public async Task LoadAllScenesAsync(bool forceUpdate = false)
        {
            try
            {
                // Captured first because UpdateMetaData overwrites Version with the controller's
                // value.
                int oldVersion = Version;
                await UpdateMetaData(forceUpdate);

                if ((oldVersion != ScenesMetadata.Version) || forceUpdate)
                {
                    for (int i = 0; i < ControllerScenes.MaxScenesPages; i++)
                    {
                        bool atLeastOneReadForThatPage = false;
                        for (int j = 0; j < ControllerScenes.ScenesXPage; j++)
                        {
                            var index = j + i * 4;
                            if (ScenesMetadata.IsScenePresent(index))
                            {
                                await SceneNames[index].GetAsync(forceUpdate);
                                atLeastOneReadForThatPage = true;
                            }
                        }

                        // A page that holds no present scene is never read.
                        if (atLeastOneReadForThatPage)
                        {
                            await ScenePages[i].GetAsync(forceUpdate);
                        }
                    }

                    ControllerScenesList.Clear();
                    ControllerScenesList = GetListAvailableScenes();
                }
                else
                {
                    // When the version is unchanged, nothing is read: the page buffers are zeroed
                    // and refilled from the cached scenes with fade time 0, so later page writes
                    // send the cached values for neighbouring slots.
                    foreach (var scenesDataPage in ScenePages)
                    {
                        scenesDataPage.ResetValues();
                    }

                    foreach (var controllerScene in ControllerScenesList)
                    {
                        ScenePages[controllerScene.Key / 4].SetControllerScene(new ControllerSceneData((int)controllerScene.Value.LightLevel,
                            (int)controllerScene.Value.TwLevel, 0), (byte)(controllerScene.Key % 4));
                    }
                }
            }
            catch (Exception ex)
            {
                Track.TrackError(ex, GetType().Name, nameof(LoadAllScenesAsync));
                throw;
            }
        }

        public async Task<bool> AddSceneAsync(Models.App.Scene scene)
        {
            bool success;
            // The free slot is chosen from the local dictionary, not from the controller's
            // presence bits; byte.MaxValue means all 24 slots are taken.
            var index = GetNextFreeIndex();
            if (index == byte.MaxValue)
            {
                return false;
            }
            // The index is set on the caller's scene before any write and stays set even when the
            // method returns false or throws.
            scene.Index = index;

            try
            {
                await UpdateSceneNameAsync(scene);
                await UpdateSceneValuesAsync(scene);
                // The forced re-read makes the presence check below reflect what the controller
                // stored.
                await UpdateMetaData(true);
            }
            catch (Exception ex)
            {
                Track.TrackError(ex, GetType().Name, nameof(AddSceneAsync));
                throw;
            }

            // The scene enters the cache only when the controller reports its slot as present
            // after the writes.
            if (ScenesMetadata.IsScenePresent(index))
            {
                ControllerScenesList.Add((int)scene.Index, scene);
                success = true;
            }
            else
            {
                success = false;
            }

            return success;
        }

        public async Task DeleteScene(int sceneIndex)
        {
            try
            {
                // The cache entry is removed only after both the delete write and the metadata
                // re-read succeed; removing a key that is missing has no effect.
                await DeleteSceneParameter.SetAsync((byte)sceneIndex);
                await UpdateMetaData(true);
                ControllerScenesList.Remove(sceneIndex);
            }
            catch (Exception ex)
            {
                Track.TrackError(ex, GetType().Name, nameof(DeleteScene));
                throw;
            }
        }

        private byte GetNextFreeIndex()
        {
            // Returns the lowest slot not in the cache; with slots 0, 1 and 3 cached, the result
            // is 2.
            for (byte i = 0; i < MaxScenesNumber; i++)
            {
                if (!ControllerScenesList.ContainsKey(i))
                {
                    return i;
                }
            }

            return byte.MaxValue;
        }
        public async Task UpdateSceneValuesAsync(Models.App.Scene scene)
        {
            // Fade time is always 0. The record goes into the local page buffer, and then the
            // whole 16-byte page is sent, so the other three slots go out as they are currently
            // held; slot 6 maps to page 1, bytes 8 to 11.
            var data = new ControllerSceneData((int)scene.LightLevel, (int)scene.TwLevel, 0);
            ScenePages[(scene.Index) / 4].SetControllerScene(data, (byte)(scene.Index % 4));
            await ScenePages[(scene.Index) / 4].SetAsync();
        }

        public async Task UpdateSceneNameAsync(Models.App.Scene scene)
        {
            // Scene.Index selects the name parameter, so an index of 24 or more throws from the
            // list indexer.
            await SceneNames[scene.Index].SetAsync(scene.Name);
        }
    }
}
