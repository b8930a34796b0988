/*
 * Keeps a local list of HCL curves in step with a lighting controller by sending curve, timer,
 * delete, fast-play and enable-group commands through one shared parameter handler. A summary
 * command caches which curve and timer slots the controller reports as valid. Most operations send
 * a command, then call UpdateStatusAsync(true) to refresh that summary, then read it back to
 * decide success. Only curve ids 0 and 1 are ever loaded or written. Curve data read from the
 * controller is turned into HclCurve objects and merged into HclCurves by id, with the list kept
 * sorted by Id.
 */
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.HCL;
using Syrovio.Bt.Core.Models.HCL;
using Syrovio.Bt.Core.Utils;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters
{
    /// <summary>
    /// Manages the HclCurves and also the Curve and Time Configuration commands
    /// </summary>
    public class HclCurvesTimersManager
    {
        /// <summary>
        /// Cached slot summary that IsCurveValid and IsTimerValid read; it reflects the controller
        /// only as of the last UpdateStatusAsync call.
        /// </summary>
        CurveTimerSummary _hclCurveTimerSummary;
        CurveConfigurator _hclCuveConf;
        TimerConfigurator _timConf;
        /// <summary>
        /// One delete command object is reused by every delete method, so its Data buffer is zeroed
        /// before each use.
        /// </summary>
        CurveTimerDelete _commandDelete;
        HclCurveFastPlay _hclCurveFastPlayCmd;
        CurveEnableGroup _hclCuveEnableGroup;

        /// <summary>
        /// Starts empty and is filled only by the load methods or HclCurve_Add; the full load
        /// assigns a new collection instance instead of clearing this one.
        /// </summary>
        public ObservableCollection<HclCurve> HclCurves { get; set; }


        /// <summary>
        /// True as soon as any listed curve has Enabled set; an empty list gives false.
        /// </summary>
        public bool IsHclEnabled => HclCurves.FirstOrDefault(x => x.Enabled) != null;


        public HclCurvesTimersManager(IPcsParameterHandler parameterHandler)
        {
            _hclCurveTimerSummary = new CurveTimerSummary(parameterHandler);
            _hclCuveConf = new CurveConfigurator(parameterHandler);
            _timConf = new TimerConfigurator(parameterHandler);
            _commandDelete = new CurveTimerDelete(parameterHandler);
            _hclCurveFastPlayCmd = new HclCurveFastPlay(parameterHandler);
            _hclCuveEnableGroup = new CurveEnableGroup(parameterHandler);


            HclCurves = new ObservableCollection<HclCurve>();
        }

        public async Task<bool> UpdateStatusAsync(bool forceLoad = false)
        {
            // With forceLoad false the summary may answer from data it already holds; true asks
            // the controller again.
            return await _hclCurveTimerSummary.GetParametersAsync(forceLoad);
        }


        #region ==== Curves Delete commands ====
        public async Task<bool> HclCurve_SetAsync(byte idCurve)
        {
            // Only ids 0 and 1 are written; for any other id the method skips straight to the
            // refresh and reports that slot's validity.
            if (idCurve < 2)
            {
                var data = HclCurves.FirstOrDefault(x => x.Id == idCurve)?.ToByteArray();
                // The old curve is deleted on the controller first, and the new data is sent only
                // if that delete is confirmed; a missing local curve or empty serialization sends
                // nothing.
                if (data != null && data.Length > 0 && await CurveDeleteAsync(idCurve))
                {
                    await _hclCuveConf.SetDataAsync(data);                    
                }
            }

            // Short pause before the forced summary reload; the result comes from the reloaded
            // summary, not from the SetDataAsync return value.
            await Task.Delay(100);
            await UpdateStatusAsync(true);
            return _hclCurveTimerSummary.IsCurveValid(idCurve);
        }


        /// <summary>
        /// Delete a HCL curve
        /// </summary>
        /// <param name="idCurve"></param>
        /// <returns></returns>
        public async Task<bool> CurveDeleteAsync(byte idCurve)
        {
            // The delete command maps the single id to its curve bit mask, then the multi-curve
            // path does the sending and checking.
            return await CurvesDeleteAsync(_commandDelete.ConvertCurveIdTobitMask(idCurve));
        }


        /// <summary>
        /// Delete several HCL curves
        /// </summary>
        /// <param name="bitMask"></param>
        /// <returns></returns>
        public async Task<bool> CurvesDeleteAsync(CurveTimerDelete.Curves bitMask)
        {
            HclParametersUtils.InitializeDataParametes(_commandDelete.Data);
            // A true result here means only that the command was sent; the steps below confirm the
            // deletion against a fresh summary.
            bool isCommandSucess = await _commandDelete.DeleteCurvesAsync(bitMask);

            if (isCommandSucess)
            {
                isCommandSucess = await UpdateStatusAsync(true);
                if (isCommandSucess)
                {
                    int countDeleted = 0;
                    // Curve bits are 0 to 3. Each requested slot that the summary no longer
                    // reports as valid counts as deleted.
                    for (byte index = 0; index < 4; index++)
                    {
                        if (((byte)bitMask).IsBitSet(index))
                        {
                            countDeleted += _hclCurveTimerSummary.IsCurveValid(index) ? 0 : 1;
                        }
                    }

                    // Success needs every requested bit to be gone. Example: mask with bits 0 and
                    // 1 gives BitCounter 2; if slot 1 is still valid, countDeleted is 1 and the
                    // result is false.
                    isCommandSucess = ((uint)(byte)bitMask).BitCounter() == countDeleted;
                }
            }

            return isCommandSucess;
        }
        #endregion


        #region ==== Timers Delete commands ====
        /// <summary>
        /// Delete a HCL timer
        /// </summary>
        /// <param name="idTimer"></param>
        /// <returns></returns>
        public async Task<bool> TimerDeleteAsync(byte idTimer)
        {
            return await Timers_DeleteAsync(_commandDelete.ConvertTimerIdTobitMask(idTimer));
        }

        /// <summary>
        /// Delete several HCL timers
        /// </summary>
        /// <param name="bitMask"></param>
        /// <returns></returns>
        public async Task<bool> Timers_DeleteAsync(CurveTimerDelete.Timers bitMask)
        {
            HclParametersUtils.InitializeDataParametes(_commandDelete.Data);
            bool isCommandSucess = await _commandDelete.DeleteTimersAsync(bitMask);

            if (isCommandSucess)
            {
                isCommandSucess = await UpdateStatusAsync(true);
                if (isCommandSucess)
                {
                    int countDeleted = 0;
                    // Timer bits are 4 to 7, and the same bit index is passed to IsTimerValid.
                    for (byte index = 4; index < 8; index++)
                    {
                        if (((byte)bitMask).IsBitSet(index))
                        {
                            countDeleted += _hclCurveTimerSummary.IsTimerValid(index) ? 0 : 1;
                        }
                    }

                    // Same check as for curves: the number of timers now invalid must equal the
                    // number of set bits in the mask.
                    isCommandSucess = ((uint)(byte)bitMask).BitCounter() == countDeleted;
                }
            }

            return isCommandSucess;
        }


        /// <summary>
        /// Delete all HCL Curves and Timers
        /// </summary>
        /// <returns></returns>
        public async Task<bool> DeleteAllAsync()
        {
            // Only the controller's reply is returned; the summary is not reloaded here.
            return await _commandDelete.DeleteAllAsync();
        }
        #endregion


        #region ==== HclFastPlay Commands ====
        /// <summary>
        /// Send a HCL Fast Play Command
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="curveId"></param>
        /// <param name="targetGroup"></param>
        /// <param name="speed"></param>
        /// <returns></returns>
        public async Task<bool> HclCurveFastPlayCommand(HclCurveFastPlay.Commands cmd, byte curveId, byte targetGroup, HclCurveFastPlay.ExecutionSpeeds speed)
        {
            // The fast-play command object is shared, so all four fields are overwritten before
            // its Data is sent.
            _hclCurveFastPlayCmd.Command = cmd;
            _hclCurveFastPlayCmd.CurveId = curveId;
            _hclCurveFastPlayCmd.TargetGroup = targetGroup;
            _hclCurveFastPlayCmd.ExecutionSpeed = speed;
            return await _hclCurveFastPlayCmd.SetParametersAsync(_hclCurveFastPlayCmd.Data);
        }
        #endregion


        #region ==== HCL Enable Group ====

        /// <summary>
        /// Determines which group of lamps are affected by the respective curve.
        /// </summary>
        /// <param name="idCurve"></param>
        /// <returns></returns>
        public async Task<bool> HclCurveEnableGroupGetAsync(byte idCurve)
        {
            var retVal = false;

            var curve = HclCurves.FirstOrDefault(x => x.Id == idCurve);
            // A curve that is not already in HclCurves is never queried, and the method returns
            // false.
            if (curve != null)
            {
                _hclCuveEnableGroup.CurveId = idCurve;
                // GetAsync returns a tuple whose first item is the success flag; the local curve
                // is updated only when that flag is true.
                var response = await _hclCuveEnableGroup.GetAsync(true);
                retVal = response.Item1;
                if (retVal)
                {
                    curve.Enabled = _hclCuveEnableGroup.Enabled;
                    curve.TargetGroup = _hclCuveEnableGroup.TargetGroup;
                }
            }
            return retVal;
        }

        public async Task<bool> HclCurveEnableGroupSetAsync(byte idCurve)
        {
            var retVal = false;

            // The values sent come from the local curve, so callers change Enabled or TargetGroup
            // on the listed curve before calling this.
            var curve = HclCurves.FirstOrDefault(x => x.Id == idCurve);
            if (curve != null)
            {
                _hclCuveEnableGroup.CurveId = idCurve;
                _hclCuveEnableGroup.Enabled = curve.Enabled;
                // Reads the same entry as curve above; the fallback to 0 applies only if its
                // TargetGroup is null.
                _hclCuveEnableGroup.TargetGroup = HclCurves.First(x => x.Id == idCurve)?.TargetGroup ?? 0;

                // now exchange data with controller
                retVal = await _hclCuveEnableGroup.SetAsync(_hclCuveEnableGroup.Data);
            }
            return retVal;
        }
        #endregion


        #region ==== Curves: GetAllFromController/GetByIdFromController/AddOrUpdate ====
        /// <summary>
        /// Load all HCL Curves and Timers from the controller
        /// </summary>
        /// <returns></returns>
        public async Task<bool> LoadCurvesAndTimerFromControllerAsync()
        {
            // Forces a fresh summary, and the curve load below then runs with forcePreLoad false,
            // reusing that summary.
            bool isCommandSucess = await UpdateStatusAsync(true);

            if (isCommandSucess)
            {
                isCommandSucess = await LoadCurvesFromControllerAsync();
            }

            return isCommandSucess;
        }


        /// <summary>
        /// Gets a HCL Curve by Id
        /// </summary>
        /// <param name="curveId"></param>
        /// <returns></returns>
        public async Task<bool> LoadCurveFromControllerAsync(byte curveId)
        {
            bool isCommandSucess = await UpdateStatusAsync(true);
            if (isCommandSucess)
            {
                // A slot the controller does not report as valid gives false without reading any
                // curve data.
                isCommandSucess = _hclCurveTimerSummary.IsCurveValid(curveId);
                if (isCommandSucess)
                {
                    var operationResult = await _hclCuveConf.GetDataAsync(curveId);
                    bool retVal = operationResult.sucess;
                    byte[] bytes = operationResult.data;
                    if (retVal)
                    {
                        var item = new HclCurve();
                        item.LoadFromDataArray(bytes);                        
                        // HclCurve_Add replaces any listed curve with the same Id. If the loaded
                        // curve's Id is 255, it gets the first free id instead.
                        HclCurve_Add(item);
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            return isCommandSucess;
        }

        /// <summary>
        /// Loads all curves from controller
        /// </summary>
        /// <returns></returns>
        public async Task<bool> LoadCurvesFromControllerAsync(bool forcePreLoad = false)
        {
            byte[] buffer = new byte[61];

            bool retVal = false;

            bool isCommandSucess = await UpdateStatusAsync(forcePreLoad);

            if (isCommandSucess)
            {
                // The previous list is dropped before reading. If any read fails, the method
                // returns false and HclCurves keeps only the curves read before the failure.
                HclCurves = new ObservableCollection<HclCurve>();
                // Only slots 0 and 1 are read; valid slots beyond that are ignored.
                for (byte index = 0; index < 2; index++)
                {
                    if (_hclCurveTimerSummary.IsCurveValid(index))
                    {
                        var operationResult = await _hclCuveConf.GetDataAsync(index);
                        retVal = operationResult.sucess;
                        // The initial 61-byte buffer is replaced by whatever array the read
                        // returns.
                        buffer = operationResult.data;
                        if (retVal)
                        {
                            var item = new HclCurve();
                            item.LoadFromDataArray(buffer);
                            HclCurves.Add(item);
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
                HclCurves.Sort(x => x.Id);
            }
            return isCommandSucess;
        }


        /// <summary>
        /// Returns the next free Curve Id.
        /// </summary>
        /// <returns></returns>
        public byte HclCurves_GetFirstFreeId()
        {
            // Two or more curves means no free slot, which is signalled with 255.
            if (HclCurves.Count == 0) return 0;
            if (HclCurves.Count >= 2) return 255;

            HclCurves.Sort(x => x.Id);
            // After sorting, the first position whose Id differs from its index is a gap. Example:
            // ids {1} gives 0, and ids {0} finishes the loop and returns Count, which is 1.
            for (byte index = 0; index < HclCurves.Count; index++)
            {
                if(HclCurves[index].Id!= index)
                {
                    return index;
                }
            }

            return (byte)HclCurves.Count;
        }

        /// <summary>
        /// Add an hclCurve and set its Id
        /// </summary>
        /// <param name="curve"></param>
        /// <returns></returns>
        public (bool success, byte id) HclCurve_Add (HclCurve curve)
        {
            byte idCurve = 255;
            // Id 255 means "assign one": the first free id is used, and that may itself be 255
            // when both slots are taken.
            if (curve.Id == 255)
                curve.Id = HclCurves_GetFirstFreeId();

            bool retVal;

            if (curve.Id != 255)
            {
                idCurve = curve.Id;
                // Removes every existing entry with this id, so the list never holds duplicates
                // after the add.
                while (HclCurves.Count(x => x.Id == idCurve) >= 1)
                {
                    HclCurves.Remove(HclCurves.First(x => x.Id == idCurve));
                }

                HclCurves.Add(curve);
                retVal = true;
            }
            else
            {
                // When no id could be assigned, nothing is added and the returned id stays 255.
                retVal = false;
            }


            HclCurves.Sort(x => x.Id);
            return (retVal, idCurve);
        }


        /// <summary>
        /// Add a HCL Curve o the list of known/defined HCL curves
        /// </summary>
        /// <param name="idCurve"></param>
        /// <param name="curveType"></param>
        /// <param name="curvesSetView"></param>
        /// <returns></returns>
        public bool HclCurve_Add(byte idCurve, CurveConfigurator.CurveTypes curveType, CurveConfigurator.CurvesSetView curvesSetView)
        {
            bool retVal;
            var item = new HclCurve() { Id = idCurve, CurveType = curveType, SetView = curvesSetView };
            (retVal, _) = HclCurve_Add(item);
            return retVal;
        }



        /// <summary>
        /// Checks if a HCL Curve is known/defined on this controller
        /// </summary>
        /// <param name="hclCurveId"></param>
        /// <returns>True if the HCL Curve is defined, otherwise false</returns>
        public bool IsHclCurveDefined(byte hclCurveId)
        {
            // The null-conditional means a null list reports the curve as not defined instead of
            // throwing.
            return HclCurves?.FirstOrDefault(x => x.Id == hclCurveId) != null;
        }

        /// <summary>
        /// Get the HclCurve instance for given hclCurveId.
        /// </summary>
        /// <param name="hclCurveId"></param>
        /// <returns>The HCL Curve instance, otherwise, NULL</returns>
        public HclCurve GetHclCurveInstance(byte hclCurveId)
        {
            return HclCurves?.FirstOrDefault(x => x.Id == hclCurveId);
        }

        #endregion


    }
}
