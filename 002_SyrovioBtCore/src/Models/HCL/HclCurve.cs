/*
 * Models a curve of timed points for one target group and converts it to and from a compact byte
 * form: a two-byte header followed by five bytes per point. Header fields are packed and unpacked
 * by the CurveConfigurator helpers. AddPoint, DeletePoint and LoadFromDataArray re-sort Points by
 * TimeInMinutes after every change, and ToByteArray writes points in ascending time whatever the
 * collection order. AddPoint and LoadFromDataArray each cap the curve at 24 points. Clone copies
 * the settings but shares the HclPoint objects with the original.
 */
using Syrovio.Bt.Core.Utils;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using static Syrovio.Bt.Core.ControllerCommunication.BleParameters.HCL.CurveConfigurator;

namespace Syrovio.Bt.Core.Models.HCL
{
    /// <summary>
    /// Contract name and namespace form part of the serialized form, so changing them changes what
    /// the serializer reads and writes.
    /// </summary>
    [DataContract(Name = "HclCurve", Namespace = "http://schemas.syrovio.example/2017/03/LUXeye")]
    [KnownType(typeof(HclPoint))]
    public class HclCurve
    {
        [DataMember]
        public byte Id { get; set; }


        [DataMember]
        public bool Enabled { get; set; }


        [DataMember]
        public CurvesSetView SetView { get; set; }


        [DataMember]
        public CurveTypes CurveType { get; set; }


        [DataMember]
        public byte TargetGroup { get; set; }


        [DataMember]
        public ObservableCollection<HclPoint> Points { get; set; }

        public HclCurve()
        {
            this.Points = new ObservableCollection<HclPoint>();
        }


        public byte[] ToByteArray()
        {
            // Two header bytes plus five per point; for example, 3 points need 2 + 15 = 17 bytes.
            var result = new byte[2 + Points.Count * 5];
            // Id, enabled flag, view, point count, type and target group are packed by
            // SetHclCurveHeader, and only its first two bytes are copied.
            var header = SetHclCurveHeader(
                this.Id, this.Enabled, this.SetView, (byte)this.Points.Count, this.CurveType, this.TargetGroup);
            result[0] = header[0];
            result[1] = header[1];

            // Point k goes to offset 2 + 5k; for example, the third point (k = 2) starts at byte
            // 12.
            byte i = 0;
            foreach (var point in Points.OrderBy(x => x.TimeInMinutes))
            {
                point.ToBytesArray().CopyTo(result, 2 + 5 * i);
                i++;
            }
            return result;
        }


        /// <summary>
        /// Only lengths of the form 2 + 5n up to 122 bytes (24 slots) are accepted; any other
        /// length leaves the curve unchanged and raises no error, while exactly 2 bytes loads the
        /// header with no points.
        /// </summary>
        public void LoadFromDataArray(byte[] rawData)
        {
            if ((2 + 24 * 5 >= rawData.Length) && (rawData.Length - 2) % 5 == 0)
            {
                this.Id = (byte)GetHclCurveHeader(rawData, HeaderBitIndex.CurveId);
                this.Enabled = (bool)GetHclCurveHeader(rawData, HeaderBitIndex.Enabled);
                this.SetView = (CurvesSetView)GetHclCurveHeader(rawData, HeaderBitIndex.SetConfigView);
                this.CurveType = (CurveTypes)GetHclCurveHeader(rawData, HeaderBitIndex.CurveType);
                this.TargetGroup = (byte)GetHclCurveHeader2(rawData, Header2BitIndex.TargetGroup);

                // Points gets a new collection, so handlers attached to the old collection's
                // change events no longer see updates.
                Points = new ObservableCollection<HclPoint>();
                // A byte index is enough because the length check caps the array at 122 bytes;
                // each step reads one five-byte slot.
                for (byte i = 2; i < rawData.Length; i += 5)
                {
                    var tempHclPoint = new HclPoint();
                    tempHclPoint.LoadFromDataArray(rawData.SubArray(i, 5));
                    // Slots whose time is 0xFFFF are dropped, so Points.Count can be smaller than
                    // the number of slots.
                    if (tempHclPoint.IsValidPoint)
                    {
                        this.Points.Add(tempHclPoint);
                    }
                }
                this.Points.Sort<HclPoint, ushort>(x => x.TimeInMinutes, false);
            }
        }


        /// <summary>
        /// Replaces the point with the same TimeInMinutes if one exists, otherwise appends; points
        /// at a new time are refused once 24 exist, and invalid points are always refused. Returns
        /// whether the collection changed.
        /// </summary>
        public bool AddPoint(HclPoint point)
        {
            var result = false;

            // Matching uses time only, so a point at 480 minutes replaces the existing 480-minute
            // point even when level or temperature differ, and this works even when the curve
            // already holds 24 points.
            var existPoint = this.Points.FirstOrDefault(x => x.TimeInMinutes == point.TimeInMinutes);
            if (point.IsValidPoint && (this.Points.Count < 24 || existPoint != null))
            {
                if (existPoint != null)
                {
                    this.Points[this.Points.IndexOf(existPoint)] = point;
                }
                else
                {
                    this.Points.Add(point);
                }
                this.Points.Sort<HclPoint, ushort>(x => x.TimeInMinutes, false);
                result = true;
            }

            return result;
        }


        /// <summary>
        /// Contains and Remove use HclPoint.Equals, so a separate object with equal values matches
        /// and the first equal item is removed.
        /// </summary>
        public bool DeletePoint(HclPoint point)
        {
            if (this.Points.Contains(point))
            {
                this.Points.Remove(point);
                this.Points.Sort<HclPoint, ushort>(x => x.TimeInMinutes, false);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The new collection holds the same HclPoint instances, so changing a point's properties
        /// through the clone also changes the original.
        /// </summary>
        public HclCurve Clone()
        {
            var clone = new HclCurve
            {
                CurveType = this.CurveType,
                Enabled = this.Enabled,
                Id = this.Id,
                SetView = this.SetView,
                TargetGroup = this.TargetGroup,
                Points = new ObservableCollection<HclPoint>()
            };
            foreach (var variablePoint in this.Points)
            {
                clone.Points.Add(variablePoint);
            }

            return clone;
        }

        /// <summary>
        /// Compares Enabled, Id, TargetGroup, CurveType and then the points pairwise in collection
        /// order, so the same points in a different order compare unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var val = obj as HclCurve;
            if (val == null) return false;
            if (this.Enabled != val.Enabled) return false;
            if (this.Id != val.Id) return false;
            if (this.TargetGroup != val.TargetGroup) return false;
            if (this.CurveType != val.CurveType) return false;
            if ((this.Points?.Count ?? 0) != (val.Points?.Count ?? 0)) return false;
            for (int i = 0; i < this.Points?.Count; i++)
            {
                if (!this.Points[i].Equals(val.Points[i])) return false;
            }
            return true;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
