/*
 * SQLite-mapped project with a unique, non-null name. Latitude, longitude and street address
 * columns pass through to the ignored Location object, and Controllers is a one-to-many relation
 * to ControllerInfo handled by SQLiteNetExtensions.
 */
namespace Syrovio.Xamarin.Core.Models.App
{
    using System;
    using System.Collections.Generic;

    using ControllerCommunication.Controller;

    using SQLite;

    using SQLiteNetExtensions.Attributes;

    public class Project
    {
        [PrimaryKey]
        [AutoIncrement]
        public int Id { get; set; }

        /// <summary>
        /// A second project with the same name, or one with no name, is rejected by SQLite on
        /// insert.
        /// </summary>
        [NotNull]
        [Unique]
        public string Name { get; set; }

        public string Description { get; set; }
        public DateTime CreationDate { get; set; }

        public double Latitude
        {
            get => this.Location.Latitude;
            set => this.Location.Latitude = value;
        }

        public double Longitude
        {
            get => this.Location.Longitude;
            set => this.Location.Longitude = value;
        }

        public string StreetAddress
        {
            get => this.Location.StreetAddress;
            set => this.Location.StreetAddress = value;
        }

        [OneToMany]
        public List<ControllerInfo> Controllers { get; set; }

        /// <summary>
        /// Created inline so the pass-through setters work when SQLite-net builds a row; assigning
        /// null makes those three properties throw.
        /// </summary>
        [Ignore]
        public Location Location { get; set; } = new Location();

    }
}
