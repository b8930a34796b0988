using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.HCL;
using Syrovio.Bt.Core.Models;
using Syrovio.Bt.Core.Models.Enums;
using Syrovio.Bt.Core.Utils;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters
{
    public class TimersManager
    {
        private CurveTimerSummary _hclCurveTimerSummary;
        private TimerConfigurator _timConf;
        private CurveTimerDelete _commandDelete;

        public ObservableCollection<TimerModel> TimersList;

        public bool HasTimer => this.TimersList != null && this.TimersList.Count == 4;

        /// <summary>
        /// Constructor for TimersManager
        /// </summary>
        /// <param name="parameterHandler">parameter handler required for HCL classes</param>
        public TimersManager(IPcsParameterHandler parameterHandler)
        {
            this._hclCurveTimerSummary = new CurveTimerSummary(parameterHandler);
            this._timConf = new TimerConfigurator(parameterHandler);
            this._commandDelete = new CurveTimerDelete(parameterHandler);
            Initialize();
        }

        /// <summary>
        /// Update status of Timers with / without force to read data
        /// </summary>
        /// <param name="forceLoad"></param>
        /// <returns>OPERATION WAS SUCCESSFULL / NOT</returns>
        public async Task<bool> UpdateStatusAsync(bool forceLoad = false)
        {
            var res = await this._hclCurveTimerSummary.GetParametersAsync(forceLoad);
            return res;
        }

        /// <summary>
        /// Function used to get timer configuration from controller
        /// </summary>
        /// <param name="idTimer">defines timer ID (types: 0,1,2,3)</param>
        /// <returns>byte array - data format is defined by TimerConfigurator</returns>
        public async Task<(bool, byte[])> Timer_GetAsync(byte idTimer)
        {
            if (idTimer < 4)
            {
                return await this._timConf.GetParametersAsync(idTimer, forceLoad: true);
            }
            else 
                return (false, new byte[11]);
        }

        /// <summary>
        /// Function used to send timer configuration to controller from locally saved data.
        /// </summary>
        /// <param name="idTimer">defines timer ID (types: 0,1,2,3)</param>
        /// <returns>OPERATION WAS SUCCESSFULL / NOT</returns>
        public async Task<bool> Timer_SetAsync(byte idTimer)
        {
            if (idTimer < 4)
            {
                var timerLoc = this.TimersList.FirstOrDefault(x => x.Id == idTimer);
                if (timerLoc != null)
                {
                    this._timConf.ResetValues();
                    this._timConf.Id = timerLoc.Id;
                    this._timConf.Enabled = timerLoc.Enabled;
                    this._timConf.Target = timerLoc.TargetBitMask;
                    this._timConf.StartTimeInMinutes = timerLoc.StartTimeInMinutes;
                    this._timConf.StartActionType = timerLoc.StartActionType;
                    this._timConf.StartActionValue = timerLoc.StartActionValue;
                    this._timConf.StartActionWeekly = timerLoc.StartActionWeekly;
                    this._timConf.StopTimeInMinutes = timerLoc.StopTimeInMinutes;
                    this._timConf.StopActionType = timerLoc.StopActionType;
                    this._timConf.StopActionValue = timerLoc.StopActionValue;
                    this._timConf.StopActionWeekly = timerLoc.StopActionWeekly;
                    this._timConf.LifetimeStartInDays = timerLoc.LifetimeStartInDays;
                    this._timConf.LifetimeStopInDays = timerLoc.LifetimeStopInDays;
                    await this._timConf.SetParametersAsync(this._timConf.Data);
                }
            }
            await Task.Delay(20);
            await this.UpdateStatusAsync(forceLoad: true);
            return this._hclCurveTimerSummary.IsTimerValid(idTimer);
        }

        /// <summary>
        /// Wrapper function for Timers_DeleteAsync(CurveTimerDelete.Timers bitMask)
        /// Function used to clear timer configuration based on provided TimerID (external: 0,1,2,3 - internal: 4,5,6,7)
        /// </summary>
        /// <param name="idTimer">defines timer ID for reseting (types: 0,1,2,3)</param>
        /// <returns>OPERATION WAS SUCCESSFULL / NOT</returns>
        public async Task<bool> TimerDeleteAsync(byte idTimer)
        {
            return await Timers_DeleteAsync(this._commandDelete.ConvertTimerIdTobitMask(idTimer));
        }

        /// <summary>
        /// Function used to clear timer configuration based on provided Timer bit mask 
        /// Example for Timer ID used. By Timer.T0 you can clear timer with ID 0 on the controller.
        /// </summary>
        /// <param name="bitMask">defines timer ID for reseting (types: Timer.T0, Timer.T1, Timer.T2, Timer.T3)</param>
        /// <returns>OPERATION WAS SUCCESSFULL / NOT</returns>
        public async Task<bool> Timers_DeleteAsync(CurveTimerDelete.Timers bitMask)
        {
            var result = false;
            HclParametersUtils.InitializeDataParametes(this._commandDelete.Data);
            result = await this._commandDelete.DeleteTimersAsync(bitMask);
            if (result)
            {
                result = await this.UpdateStatusAsync(forceLoad: true);
                if (result)
                {
                    var maskCounter = 0;
                    for (byte cnt = 4; cnt < 8; cnt++)
                    {
                        if (BitUtils.IsBitSet((byte)bitMask, cnt))
                        {
                            maskCounter += this._hclCurveTimerSummary.IsTimerValid(id: cnt) ? 0 : 1;
                        }
                    }
                    result = ((BitUtils.BitCounter((uint)(byte)bitMask) == maskCounter));
                }
            }
            return result;
        }

        /// <summary>
        /// This function deletes all timers from source devices.
        /// </summary>
        /// <returns></returns>
        public async Task<bool> DeleteAllTimersAsync()
        {
            return await this._commandDelete.DeleteAllTimersAsync();
        }

        /// <summary>
        /// Function used to load all possible timers from controller
        /// </summary>
        /// <returns>OPERATION WAS SUCCESSFULL / NOT</returns>
        public async Task<bool> LoadInitTimersFromControllerAsync()
        {
            var result = false;
            byte[] arrayData;
            this.Initialize();
            for (byte cnt = 0; cnt < 4; cnt++)
            {
                var ifAnyErrorNeedToWrite = false;
                (result, arrayData) = await this.Timer_GetAsync(cnt);
                if (result)
                {
                    var timer = TimerConfigurator.ConvertDataArrayToModel(arrayData);
                    if (timer.Id == cnt && timer.IsConfigurationValid)
                    {
                        ifAnyErrorNeedToWrite = false;
                    }
                    else
                    {
                        timer.LoadDefaultConfiguration(cnt);
                        ifAnyErrorNeedToWrite = true;
                    }
                    this.AddReplaceInList(timer);
                    if (ifAnyErrorNeedToWrite)
                    {
                        await this.Timer_SetAsync(idTimer: cnt);
                    }
                }
                else
                {
                    return false;
                }
            }
            return result;
        }

        /// <summary>
        /// Function used to initialize list for storing locally timer configurations.
        /// </summary>
        /// <param name="forceInitialization">defines whether list creation is forced or not</param>
        private void Initialize(bool forceInitialization = false)
        {
            if (forceInitialization || (!HasTimer))
            {
                TimersList = new ObservableCollection<TimerModel>();
            }
        }

        /// <summary>
        /// Function used to load default configuration for all 4 timers.
        /// </summary>
        private void LoadAllDefaultTimer()
        {
            this.Initialize(forceInitialization: true);
            for (byte cnt = 0; cnt < 4; cnt++)
            {
                var timer = new TimerModel();
                timer.LoadDefaultConfiguration(cnt);
                this.AddReplaceInList(timer);
            }
            this.TimersList.Sort(x => x.Id);
        }

        /// <summary>
        /// Function used to add timer configuration to list. In case that timer with targeted ID is already in list it is replaced.
        /// </summary>
        /// <param name="timer">target timer model</param>
        /// <returns>OPERATION WAS SUCCESSFULL / NOT</returns>
        public bool AddReplaceInList(TimerModel timer)
        {
            bool result;

            // check to prevent incorrect models to be in timers list.
            if ((timer.Id != 255) && (timer.Id < 4))
            {
                while (this.TimersList.Count(x => x.Id == timer.Id) >= 1)
                {
                    this.TimersList.Remove(this.TimersList.FirstOrDefault(x => x.Id == timer.Id));
                }
                this.TimersList.Add(timer);
                result = true;
            }
            else
            {
                result = false;
            }
            this.TimersList.Sort(x => x.Id); // sorting by timer Id
            return result;
        }
    }
}
