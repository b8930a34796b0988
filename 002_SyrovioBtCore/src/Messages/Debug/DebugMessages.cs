/*
 * Defines debug messages that report the life cycle of BLE commands and parameter reads. Each
 * message carries the command or parameter concerned, plus the elapsed time, queue length or
 * exception that goes with that stage.
 */
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters;
using System;

namespace Syrovio.Bt.Core.Messages.Debug
{
    /// <summary>
    /// Started, completed, error and enqueued messages all derive from this base, so a handler can
    /// read Command without knowing which stage sent it.
    /// </summary>
    public abstract class CommandMessageBase
    {
        public IBleCommand Command { get; }
        protected CommandMessageBase(IBleCommand command)
        {
            Command = command;
        }
    }

    public class CommandStartedMessage : CommandMessageBase
    {
        public CommandStartedMessage(IBleCommand command) : base(command)
        {
        }
    }

    public class CommandCompletedMessage : CommandMessageBase
    {
        /// <summary>
        /// Reports the elapsed time as the raw number the sender supplies, with no unit or
        /// conversion applied here.
        /// </summary>
        public long ElapsedTime { get; }
        public CommandCompletedMessage(IBleCommand command, long elapsedTime) : base(command)
        {
            ElapsedTime = elapsedTime;
        }
    }

    public class CommandErrorMessage : CommandMessageBase
    {
        public long ElapsedTime { get; }
        public CommandErrorMessage(IBleCommand command, long elapsedTime) : base(command)
        {
            ElapsedTime = elapsedTime;
        }
    }

    public class CommandEnqueuedMessage : CommandMessageBase
    {
        /// <summary>
        /// Holds the queue length the sender supplied at the moment the command was enqueued.
        /// </summary>
        public int QueueCount { get; }
        public CommandEnqueuedMessage(IBleCommand command, int queueCount) : base(command)
        {
            QueueCount = queueCount;
        }
    }


    /// <summary>
    /// Plays the same role for parameter reads that CommandMessageBase plays for commands.
    /// </summary>
    public abstract class ParameterMessageBase
    {
        public PcsParameter PcsParameter { get; }
        protected ParameterMessageBase(PcsParameter pcsParameter)
        {
            PcsParameter = pcsParameter;
        }
    }

    public class GetParameterCompletedMessage : ParameterMessageBase
    {
        public long ElapsedTime { get; }
        public GetParameterCompletedMessage(PcsParameter pcsParameter, long elapsedTime) : base(pcsParameter)
        {
            ElapsedTime = elapsedTime;
        }
    }

    public class GetParameterErrorMessage : ParameterMessageBase
    {
        /// <summary>
        /// Holds the failure itself rather than an elapsed time, so handlers can log it or show it.
        /// </summary>
        public Exception Exception { get; }
        public GetParameterErrorMessage(PcsParameter pcsParameter, Exception exception) : base(pcsParameter)
        {
            Exception = exception;
        }
    }


}
