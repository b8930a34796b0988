/*
 * Keeps the controller's 24 scene slots in step with an app-side dictionary of Scene models. The
 * factory creates one name parameter per slot, six page parameters of four slots each, a metadata
 * parameter that reports the occupied slots and a version, and a delete parameter.
 * LoadAllScenesAsync refreshes the metadata. When the version changed or a refresh is forced, it
 * fetches the names and pages of occupied slots and rebuilds the dictionary; otherwise it rebuilds
 * the pages from the dictionary. The dictionary persists as a JSON string, written in
 * OnSerializing and parsed in OnDeserialized.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Newtonsoft.Json;
using SQLite;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.Scenes
{
    public class ControllerScenes 
    {
        /// <summary>
        /// The slots are split into 6 pages of 4, so slot n sits on page n / 4 at position n % 4.
        /// For example, slot 13 is on page 3 at position 1.
        /// </summary>
        private const int TotalScenes = 24;
        private const int TotalScenesPages = 6;
        private const int ScenesPerPage = 4;
        private const byte ControllerScenesNameBaseOffset = 0;

        [Ignore, JsonIgnore, IgnoreDataMember]
        public List<PcsParameter<string>> SceneNames { get; } = new List<PcsParameter<string>>();

        [Ignore, JsonIgnore, IgnoreDataMember]
        public List<ScenesDataPage> ScenePages { get; } = new List<ScenesDataPage>();

        /// <summary>
        /// Slot names are created from ScenesPropertyIds starting at offset 0, so slot i maps to
        /// property id i.
        /// </summary>
        public ControllerScenes(IParameterFactory parameterFactory)
        {
            ParameterFactory = parameterFactory;

            for (var i = 0; i < TotalScenes; i++)
            {
                var newSceneName = ParameterFactory.CreateParameter<string>((ScenesPropertyIds) (byte) (ControllerScenesNameBaseOffset + i), value: string.Empty);
               SceneNames.Add(newSceneName);
            }

            for (var i = 0; i < TotalScenesPages; i++)
            {
                var scenePage = ParameterFactory.CreateControllerScenesPageDataParameter((byte)i);
                ScenePages.Add(scenePage);
            }

            ScenesMetadata = ParameterFactory.CreateScenesMetadataParameter();
            DeleteSceneParameter = ParameterFactory.CreateParameter<byte>(ScenesPropertyIds.DeleteScene);

            if(ControllerScenesList == null)
                ControllerScenesList = new Dictionary<int, Models.App.Scene>();

        }

        /// <summary>
        /// Leaves every parameter property null; only the data members and the dictionary rebuilt
        /// in OnDeserialized get values. Loading and editing therefore need an instance built with
        /// the factory constructor.
        /// </summary>
        public ControllerScenes()
        {
        }

        /// <summary>
        /// Rebuilds the dictionary from ControllerScenesListString, because the dictionary itself
        /// is JsonIgnore and not a DataMember.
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

        /// <summary>
        /// Summary of which scenes are stored in the Controller.
        /// </summary>
        [Ignore, JsonIgnore, IgnoreDataMember]
        public ScenesMetadataParameter ScenesMetadata { get; }

        [Ignore, JsonIgnore, IgnoreDataMember]
        private IParameterFactory ParameterFactory { get; }

        [Ignore, JsonIgnore, IgnoreDataMember]
        public PcsParameter<byte> DeleteSceneParameter { get; }

        /// <summary>
        /// Serialized representation of the <see cref="ControllerScenesList"/>.
        /// </summary>
        [DataMember]
        public string ControllerScenesListString { get; set; }

        /// <summary>
        /// The current version of the <see cref="ControllerScenes"/>.
        /// It is the same as <see cref="ScenesMetadata"/> version.
        /// </summary>
        /// <seealso cref="ScenesMetadataParameter.Version"/>
        [DataMember]
        public int Version { get; set; }

        /// <summary>
        /// Dictionary of scenes stored in the Controller.
        /// </summary>
        [JsonIgnore]
        public virtual Dictionary<int, Models.App.Scene> ControllerScenesList
        {
            get;
            private set;
        }

        /// <summary>
        /// Fetches the metadata, reading the controller again when forced, and copies its version
        /// into Version. LoadAllScenesAsync compares the old and new Version to detect a change.
        /// </summary>
        private async Task UpdateMetaData(bool forceUpdate)
        {
            await ScenesMetadata.GetAsync(forceUpdate);
            Version = ScenesMetadata.Version;
        }

        /// <summary>
        /// Builds a new dictionary from the last fetched data. For each occupied slot it decodes
        /// the light level and colour temperature from the slot's page position, and takes the name
        /// parameter's current value. For example, slot 6 reads page 1 at position 2.
        /// </summary>
        private Dictionary<int, Models.App.Scene> GetListAvailableScenes()
        {
            var toReturn = new Dictionary<int, Models.App.Scene>();
            for (var i = 0; i < TotalScenes; i++)
            {
                if (ScenesMetadata.IsScenePresent(i))
                {
                    var sceneData = new ControllerSceneData(ScenePages[i/ScenesPerPage].Data, i % ScenesPerPage);
                    toReturn.Add(i, new Models.App.Scene
                    {
                        Name = SceneNames[i].Value,
                        Index = (byte) i,
                        IsControllerScene = true,
                        LightLevel = sceneData.LightLevel,
                        TwLevel = (ushort) sceneData.ColorTemperatureKelvin
                    });
                }
            }

            return toReturn;
        }

        public async Task LoadAllScenesAsync(bool forceUpdate = false)
        {
            try
            {
                // Captured before UpdateMetaData overwrites Version, so the two can be compared
                // afterwards.
                var previousVersion = Version;
                await UpdateMetaData(forceUpdate);
                //Update scene names only if there is an update.
                if (previousVersion != ScenesMetadata.Version || forceUpdate)
                {
                    // Names are fetched only for occupied slots, and a page only if at least one
                    // of its four slots is occupied.
                    for (var page = 0; page < TotalScenesPages; page++)
                    {
                        var isPagePresent = false;
                        for(var i = 0; i  < ScenesPerPage; i ++)
                        {
                            var sceneIndex = i + page * ScenesPerPage;
                            if (ScenesMetadata.IsScenePresent(sceneIndex))
                            {
                                await SceneNames[sceneIndex].GetAsync(forceUpdate);
                                isPagePresent = true;
                            }
                        }
                        if(isPagePresent)
                            await ScenePages[page].GetAsync(forceUpdate);
                    }
                    ControllerScenesList.Clear();
                    ControllerScenesList = GetListAvailableScenes();

                }
                else
                    ValidateScenePages();
            }
            catch (Exception e)
            {
                // The error is tracked and then rethrown unchanged, so callers still see the
                // failure.
                Helpers.Track.TrackError(e, GetType().Name ,nameof(LoadAllScenesAsync));
                throw;
            }
        }

        /// <summary>
        /// Checks if all Controller Scenes are present in the <see cref="ScenePages"/>. If not it  recreate the scenes from the <see cref="ControllerScenesList"/>.
        /// </summary>
        /// <remarks>
        /// This method is needed if the user changes the controller while the scenes version is the same. In order to store the scenes we need the previously
        /// set of Controller Scenes.
        /// </remarks>
        public void ValidateScenePages()
        {
            //Resetting the values of the scenes page.
            foreach(var page in ScenePages)
                page.ResetValues();

            // Writes each stored scene back into its page slot. Slots missing from the dictionary
            // keep the values set by ResetValues.
            foreach (var scene in ControllerScenesList)
            {
                ScenePages[scene.Key / ScenesPerPage].SetControllerScene(
                    new ControllerSceneData(scene.Value.LightLevel, scene.Value.TwLevel), (byte) (scene.Key % ScenesPerPage));
            }
        }

        /// <summary>
        /// Claims the lowest free slot, writes the name and then the light values, and re-reads the
        /// metadata with a forced update. The scene is added only if the controller now reports
        /// that slot as occupied. Returns false if all 24 slots are taken or the slot stays empty.
        /// </summary>
        public virtual async Task<bool> AddSceneAsync(Models.App.Scene scene)
        {
            var index = GetNextFreeIndex();
            if (index == byte.MaxValue)
                return false;

            // The caller's scene object is changed here: its Index keeps the chosen slot even if
            // the method later returns false.
            scene.Index = index;

            try
            {
                await UpdateSceneNameAsync(scene);
                await UpdateSceneValuesAsync(scene);

                await UpdateMetaData(true);
            }
            catch (Exception e)
            {
                Helpers.Track.TrackError(e, GetType().Name ,nameof(AddSceneAsync));
                throw;
            }

            if (ScenesMetadata.IsScenePresent(index))
            {
                ControllerScenesList.Add(scene.Index, scene);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sends the slot number through the delete parameter, refreshes the metadata, and then
        /// removes the entry. Remove on a missing key does nothing, and an exception thrown earlier
        /// leaves the dictionary unchanged.
        /// </summary>
        public async Task DeleteScene(int sceneIndex)
        {
            try
            {
                await DeleteSceneParameter.SetAsync((byte)sceneIndex);

                await UpdateMetaData(true);
                ControllerScenesList.Remove(sceneIndex);
            }
            catch (Exception e)
            {
                Helpers.Track.TrackError(e, GetType().Name ,nameof(DeleteScene));
                throw;
            }
        }

        /// <summary>
        /// A slot counts as free when it is absent from ControllerScenesList, not from the
        /// metadata. byte.MaxValue (255) means all 24 slots are used.
        /// </summary>
        private byte GetNextFreeIndex()
        {
            for (byte i = 0; i < TotalScenes; i++)
            {
                if (!ControllerScenesList.ContainsKey(i))
                {
                    return (byte) i;
                }
            }

            return byte.MaxValue;
        }

        /// <summary>
        /// Changes only the target slot in the cached page, then writes the whole page. The other
        /// three slots are sent with whatever the page currently holds; for example, index 9 writes
        /// page 2 with position 1 changed.
        /// </summary>
        public async Task UpdateSceneValuesAsync(Models.App.Scene scene)
        {
            var controllerScene = new ControllerSceneData(scene.LightLevel, scene.TwLevel);
            ScenePages[scene.Index / ScenesPerPage].SetControllerScene(controllerScene,
                (byte) (scene.Index % ScenesPerPage));
            await ScenePages[scene.Index / ScenesPerPage].SetAsync();
        }

        public async Task UpdateSceneNameAsync(Models.App.Scene scene)
        {
            await SceneNames[scene.Index].SetAsync(scene.Name);
        }
    }
}
