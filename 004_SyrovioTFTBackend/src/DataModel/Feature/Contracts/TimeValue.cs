/*
 * Specialises CustomArray<DateTime> with base arguments DateTime.MinValue and 6, adding no
 * members.
 */
using Syrovio.TFTBackend.DataModel.Helper;
using System;

namespace Syrovio.TFTBackend.DataModel.Feature.Contracts
{
    public class TimeValue : CustomArray<DateTime>
    {
        public TimeValue() : base(DateTime.MinValue, 6) { }
    }
}
