/*
 * Defines the database row for a project: a unique name, a creation date, a location stored as
 * three flat columns, and a one-to-many link to its controllers.
 */
using Syrovio.Bt.Core.ControllerCommunication.Controller;
using SQLite;
using SQLiteNetExtensions.Attributes;
using System;
using System.Collections.Generic;

namespace Syrovio.Bt.Core.Models.App
{
    public class Project
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        /// <summary>
        /// The name must be non-null and unique, so inserting a second project with the same name
        /// fails at the database.
        /// </summary>
        [NotNull, Unique]
        public string Name { get; set; }
        public string Description { get; set; }
        public DateTime CreationDate { get; set; }

        /// <summary>
        /// Created when the object is created so that the flat coordinate setters have an object to
        /// write into while a row is loaded.
        /// </summary>
        [Ignore]
        public Location Location { get; set; } = new Location();

        public double Latitude { get => Location.Latitude; set => Location.Latitude = value; }
        public double Longitude { get => Location.Longitude; set => Location.Longitude = value; }
        public string StreetAddress { get => Location.StreetAddress; set => Location.StreetAddress = value; }

        /// <summary>
        /// No cascade, so saving, loading or deleting a project does not save, load or delete its
        /// controllers automatically.
        /// </summary>
        [OneToMany(CascadeOperations = CascadeOperation.None)]
        public List<ControllerInfo> Controllers { get; set; }

    }
}
