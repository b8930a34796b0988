using Newtonsoft.Json;
using Syrovio.Bt.Core.Helpers;
using Syrovio.Bt.Core.Models.App;
using Syrovio.Bt.Core.Utils;
using Plugin.Connectivity.Abstractions;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;

using static Syrovio.Bt.Core.ControllerCommunication.BleParameters.Scenes.ScenesMetadataParameter;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.Scenes
{
    public class ControllerScenesGroupcast
    {
        #region Properties

        private ScenesGroupcastDataPage _scenesGroupcastDataPage;
        private RecallScene _recallScene;


        [Ignore]
        [JsonIgnore]
        [IgnoreDataMember]
        public List<PcsParameter<string>> SceneNames { get; } = new List<PcsParameter<string>>();

        #endregion

        #region Constructor

        public ControllerScenesGroupcast(IParameterFactory parameterFactory)
        {
            ParameterFactory = parameterFactory;
            for (byte index = 0; index < 24; index++)
            {
                PcsParameter<string> name = ParameterFactory.CreateParameter<string>(
                    (ScenesPropertyIds)index,
                    string.Empty);
                SceneNames.Add(name);
            }

            _scenesGroupcastDataPage = ParameterFactory.CreateScenesGroupcastDataPage();
            _recallScene = ParameterFactory.CreateRecallScene();

            ScenesMetadata = ParameterFactory.CreateScenesMetadataParameter();
            DeleteSceneParameter = ParameterFactory.CreateParameter<byte>(ScenesPropertyIds.DeleteScene);

            if (ControllerScenesList == null)
            {
                ControllerScenesList = new Dictionary<int, SceneGroupcast>();
            }
        }

        #endregion

        public ControllerScenesGroupcast() { }

        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            // Deserialization of the controller scenes dictionary
            ControllerScenesList =
                JsonConvert.DeserializeObject<Dictionary<int, SceneGroupcast>>(ControllerScenesListString);
        }

        [OnSerializing]
        protected void OnSerializing(StreamingContext context)
        {
            // Serialization of the controller scenes dictionary
            ControllerScenesListString = JsonConvert.SerializeObject(ControllerScenesList);
        }

        #region Private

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
        public int Version { get; set; }

        [JsonIgnore]
        public virtual Dictionary<int, SceneGroupcast> ControllerScenesList { get; set; }

        /// <summary>
        /// Reads Scene version number from the controller and synchronizes it with local.
        /// </summary>
        /// <param name="forceUpdate">Whether force update or not</param>
        private async Task UpdateMetaData(bool forceUpdate)
        {
            // Synchronize version number with Metadata
            await ScenesMetadata.GetAsync(forceUpdate);
            Version = ScenesMetadata.Version;
        }
        /// <summary>
        /// Load scenes from controller
        /// </summary>
        public async Task LoadAllScenesAsync(bool forceUpdate = false)
        {
            try
            {
                int previousVersion = Version;

                // Read scene version number from the controller
                await UpdateMetaData(forceUpdate);

                // check whether a refreshing ControllerScenesList is required
                if (previousVersion != ScenesMetadata.Version || forceUpdate)
                {
                    // clear/init Dictionary<int, Scene>
                    ControllerScenesList.Clear();
                    ControllerScenesList = new Dictionary<int, SceneGroupcast>();

                    // Read scenes, if present
                    for (int index = 0; index < 24; index++)
                    {
                        if (ScenesMetadata.IsScenePresent(index))
                        {
                            // Read Scene name
                            (bool sucessName, string sceneName) = await SceneNames[index].GetAsync(false);
                            if (sucessName)
                            {
                                // read Scene
                                (bool success, SceneGroupcast scene) = await _scenesGroupcastDataPage.ReadValueAsync(index);
                                if (success)
                                {
                                    // save name in the lastly readed scene structure
                                    scene.Name = sceneName;
                                    // Add Scene to the connected controller List
                                    ControllerScenesList.Add(index, scene);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Track.TrackError(ex, GetType().Name);
                throw;
            }
        }

        public virtual async Task<bool> AddSceneAsync(SceneGroupcast scene)
        {
            byte index = GetNextFreeIndex();
            if (index == 255)
            {
                return false;
            }

            scene.Index = index;

            try
            {
                // Write Scene name & Scene data
                await UpdateSceneNameAsync(scene);
                await UpdateSceneValuesAsync(scene);
                // Read scene version number from the controller
                await UpdateMetaData(true);
            }
            catch (Exception ex)
            {
                Track.TrackError(ex, GetType().Name);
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
        /// This function checks the number of elements of ControllerScenesList. If this value 
        /// is equal to "number of elements + 1" then a element of ControllerScenesList should be 
        /// removed.
        /// After the removal the ControllerScenesList have a gap due to the missing index.
        /// <para><see cref="ControllerScenesListFillEmptyGap"/> fill this gap.</para>
        /// <para><see cref="ControllerScenesListSynchronizeWithController"/> rewrite the controller 
        /// list based on ControllerScenesList, because none of the controllers can dinamically
        /// remove a element.</para>
        /// </summary>
        public virtual async Task DeleteScene(int sceneIndex)
        {
            try
            {
                int previousControllerScenesCount = ControllerScenesList.Keys.DefaultIfEmpty(-1).Max() + 1;
                ControllerScenesList.Remove(sceneIndex);
                ControllerScenesListFillEmptyGap(sceneIndex);
                await ControllerScenesListSynchronizeWithController(
                    sceneIndex,
                    previousControllerScenesCount);
            }
            catch (Exception ex)
            {
                Track.TrackError(ex, GetType().Name);
                throw;
            }
        }

        /// <summary>
        /// Move scene from keyFrom to (keyFrom - 1) in ControllerScenesList, from the keyGap to the
        /// Max value present in ControllerScenesList.
        /// </summary>
        /// <param name="keyGap">Gap generated in the list after removal</param>
        private void ControllerScenesListFillEmptyGap(int keyGap)
        {
            if (ControllerScenesList.Count == 0)
            {
                return;
            }
            int keyFrom = keyGap + 1;
            while (keyFrom <= ControllerScenesList.Max(x => x.Key))
            {
                MoveSceneInControllerScenesList(keyFrom, keyFrom - 1);
                keyFrom++;
            }
        }

        /// <summary>
        /// Rewrite all the elements of the connected controller,
        /// and delete the old ones if they are >= numElements.
        /// <para>This function rewrite the controller list based on the
        /// new ControllerScenesList</para>
        /// </summary>
        /// <param name="keyFrom">KEY from which start modifying data</param>
        /// <param name="numElements">Minimum number of elements of controllerScenesList</param>
        private async Task ControllerScenesListSynchronizeWithController(int keyFrom, int numElements)
        {
            if (numElements > 24)
            {
                return;
            }
            
            for (int key = keyFrom; key < numElements; key++)
            {
                if (ControllerScenesList.ContainsKey(key))
                {
                    await UpdateSceneData(ControllerScenesList[key]);
                }
                else
                {
                    await DeleteSceneParameter.SetAsync((byte)key);
                    await UpdateMetaData(true);
                }
            }
        }

        /// <summary>
        /// Move a SceneInstance in a new position
        /// </summary>
        /// <param name="keyFrom">Start position</param>
        /// <param name="keyTo">Destination position</param>
        private void MoveSceneInControllerScenesList(int keyFrom, int keyTo)
        {
            try
            {
                ControllerScenesList.Add(keyTo, ControllerScenesList[keyFrom]);
                ControllerScenesList[keyTo].Index = (byte)keyTo;
                ControllerScenesList.Remove(keyFrom);
            }
            catch (Exception ex)
            {
                Logger.Current.Exception(nameof(MoveSceneInControllerScenesList), ex);
            }
        }

        public virtual async Task RecallScene(int sceneIndex)
        {
            try
            {
                // Recall the scene with the specified parameter
                await _recallScene.RecallAsync(sceneIndex);
            }
            catch (Exception ex)
            {
                Track.TrackError(ex, GetType().Name);
                throw;
            }
        }

        /// <summary>
        /// Finds the first index from 0 to 23 which is not currently used as an index in ControllerScenesList
        /// </summary>
        /// <returns>Byte containing the index</returns>
        private byte GetNextFreeIndex()
        {
            for (byte i = 0; i < 24; i++)
            {
                if (!ControllerScenesList.ContainsKey(i))
                    return i;
            }
            return 255;
        }

        #region UpdateScene

        private async Task<bool> UpdateSceneData(SceneGroupcast scene)
        {
            bool success = await UpdateSceneValuesAsync(scene);
            if (success)
            {
                success = await UpdateSceneNameAsync(scene);
            }

            return success;
        }

        /// <summary>
        /// Overwrite the Data of a scene in the connected ControllerScenesList in the DataPage of the controller.
        /// </summary>
        /// <param name="scene">New Data</param>
        /// <returns>true if operation is performed</returns>
        public virtual async Task<bool> UpdateSceneValuesAsync(SceneGroupcast scene)
        {
            return await _scenesGroupcastDataPage.SetValueAsync(scene);
        }

        /// <summary>
        /// Overwrite the name of a scene in the connected ControllerScenesList in the DataPage of the controller.
        /// </summary>
        /// <param name="scene">New name</param>
        /// <returns>true if operation is performed</returns>
        public async Task<bool> UpdateSceneNameAsync(SceneGroupcast scene)
        {
            return await SceneNames[scene.Index].SetAsync(scene.Name);
        }

        public async Task<bool> SwapSceneIndex(byte startIndex, byte endIndex)
        {
            if (!ControllerScenesList.ContainsKey(startIndex) || !ControllerScenesList.ContainsKey(endIndex))
            {
                return false;
            }

            bool status = await SwapSceneIndexAndTransmitToController(startIndex, endIndex);

            if (!status)
            {
                await SwapSceneIndexRollback(startIndex, endIndex);
            }

            return status;
        }
        private async Task SwapSceneIndexRollback(byte startIndex, byte endIndex)
        {
            await SwapSceneIndexAndTransmitToController(startIndex, endIndex);
            await LoadAllScenesAsync(true);
        }
        private async Task<bool> SwapSceneIndexAndTransmitToController(byte startIndex, byte endIndex)
        {
            bool status = false;

            SceneGroupcast startScene = ControllerScenesList[startIndex];
            SceneGroupcast endScene = ControllerScenesList[endIndex];

            startScene.Index = endIndex;
            endScene.Index = startIndex;

            ControllerScenesList[startIndex] = endScene;
            ControllerScenesList[endIndex] = startScene;
            
            status = await UpdateSceneData(startScene);
            if (status)
            {
                status = await UpdateSceneData(endScene);
            }
            
            return status;
        }

        #endregion

        #endregion
    }
}
