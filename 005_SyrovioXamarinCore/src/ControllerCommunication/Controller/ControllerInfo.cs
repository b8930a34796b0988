/*
 * Holds a controller's identity, credentials and versions. Name, GTIN, serial number, description,
 * passwords, the lock flag and the firmware and hardware versions are read and written through
 * named parameters of the ParameterSet base. Id, type, user name, last access and location are
 * plain values. The factory constructor registers each parameter under the same name as its
 * property, which is the name the property lambdas resolve to. Outside stub mode, versions go
 * through a VersionParameter and are exposed as strings, and the read and write overrides route to
 * it by name. Scenes reach SQLite as a JSON string, and location as three flattened columns.
 */
using System;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Syrovio.Xamarin.Core.Common.Services;
using Syrovio.Xamarin.Core.Common.Utils;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Scenes;
using Syrovio.Xamarin.Core.Models.App;
using ExpressionHelper = Syrovio.Xamarin.Core.Common.Utils.ExpressionHelper;

using SQLite;
using SQLiteNetExtensions.Attributes;

namespace Syrovio.Xamarin.Core.ControllerCommunication.Controller
{
    [DataContract(Name = "ControllerInfo", Namespace = "http://schemas.syrovio.com/2017/03/LUXeye")]
    public class ControllerInfo : ParameterSet<IControllerInfoParameterSet>, IControllerInfoParameterSet
    {
        #region c'tor
        /// <summary>
        /// Adds no parameters itself; only Initialize runs, so Location and UserName are usable
        /// right away.
        /// </summary>
        public ControllerInfo()
        {
            Initialize();
        }

        /// <summary>
        /// Copies values through the property setters, so parameter-backed values are written into
        /// this instance's parameters. ControllerScenes, Location and Project are assigned by
        /// reference, so both instances then share those objects; the Location from Initialize is
        /// replaced.
        /// </summary>
        public ControllerInfo(ControllerInfo controllerInfo)
            : this()
        {
            Id = controllerInfo.Id;
            Type = controllerInfo.Type;
            Gtin = controllerInfo.Gtin;
            Name = controllerInfo.Name;
            UserName = controllerInfo.UserName;
            Description = controllerInfo.Description;
            SerialNumber = controllerInfo.SerialNumber;
            FwVersion = controllerInfo.FwVersion;
            HwVersion = controllerInfo.HwVersion;
            AdminPassword = controllerInfo.AdminPassword;
            UserPassword = controllerInfo.UserPassword;
            UserPasswordLocked = controllerInfo.UserPasswordLocked;
            LastAccess = controllerInfo.LastAccess;
            ControllerScenes = controllerInfo.ControllerScenes;
            Location = controllerInfo.Location;
            Project = controllerInfo.Project;
            ProjectId = controllerInfo.ProjectId;
        }

        public ControllerInfo(IParameterFactory parameterFactory)
            : base(parameterFactory)
        {
            if (parameterFactory == null)
            {
                throw new ArgumentNullException("parameterFactory");
            }

            // Runs before any parameter is added, so Location exists even if a factory call below
            // throws.
            Initialize();

            // Both versions use the factory's version parameter so GetVersionParameter can cast
            // them; these two keys must equal the names IsVersionParameter tests.
            Parameters.Add(
               "FwVersion", parameterFactory.CreateVersionParameter(ControllerInfoPropertyIds.FwVersion));
            Parameters.Add(
               "HwVersion", parameterFactory.CreateVersionParameter(ControllerInfoPropertyIds.HwVersion));
            Parameters.Add(
                "Name", parameterFactory.CreateParameter<string>(ControllerInfoPropertyIds.Name));
            Parameters.Add(
                "Gtin", parameterFactory.CreateParameter<string>(ControllerInfoPropertyIds.GTIN));
            Parameters.Add(
                "SerialNumber", parameterFactory.CreateParameter<string>(ControllerInfoPropertyIds.SerialNumber));
            Parameters.Add(
                "Description", parameterFactory.CreateParameter<string>(ControllerInfoPropertyIds.Description));
            // Passwords come from dedicated factory methods rather than a plain string parameter.
            Parameters.Add(
               "AdminPassword", parameterFactory.CreateAdminPasswordParameter());
            Parameters.Add(
                "UserPassword", parameterFactory.CreateUserPasswordParameter());
            Parameters.Add(
                "UserPasswordLocked", parameterFactory.CreateParameter<bool>(ControllerInfoPropertyIds.UserPasswordLockedState));

            // Scenes are built from the same factory as the other parameters of this instance.
            ControllerScenes = new ControllerScenes(parameterFactory);
        }

        /// <summary>
        /// DataContract deserialization does not run constructors, so Initialize must run here;
        /// otherwise Location would be null when the Latitude, Longitude and StreetAddress setters
        /// are applied.
        /// </summary>
        [OnDeserializing]
        protected void OnDeserializing(StreamingContext context)
        {
            Initialize();
        }

        /// <summary>
        /// Location must exist before the three location properties are touched, since they forward
        /// to it without a null check.
        /// </summary>
        protected void Initialize()
        {
            Location = new Location();
            UserName = string.Empty;
        }

        #endregion

        #region properties
        [PrimaryKey]
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public ControllerType Type { get; set; }

        [DataMember]
        public virtual string Name
        {
            get { return GetParameterValue(x => x.Name); }
            set { SetParameterValue(x => x.Name, value); }
        }

        [DataMember]
        public virtual string UserName { get; set; }

        /// <summary>
        /// EmitDefaultValue false leaves a null description out of the serialized output.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public virtual string Description
        {
            get { return GetParameterValue(x => x.Description); }
            set { SetParameterValue(x => x.Description, value); }
        }

        [DataMember]
        public virtual string Gtin
        {
            get { return GetParameterValue(x => x.Gtin); }
            set { SetParameterValue(x => x.Gtin, value); }
        }

        [DataMember]
        public virtual string SerialNumber
        {
            get { return GetParameterValue(x => x.SerialNumber); }
            set { SetParameterValue(x => x.SerialNumber, value); }
        }

        /// <summary>
        /// Exposed as a string such as "1.2.3"; see the version helpers below for how stub mode
        /// changes the storage.
        /// </summary>
        [DataMember]
        public virtual string FwVersion
        {
            get { return GetVersionParameterValueAsString(x => x.FwVersion); }
            set { SetVersionParameterValueAsString(x => x.FwVersion, value); }
        }

        [DataMember]
        public virtual string HwVersion
        {
            get { return GetVersionParameterValueAsString(x => x.HwVersion); }
            set { SetVersionParameterValueAsString(x => x.HwVersion, value); }
        }

        [DataMember(EmitDefaultValue = false)]
        public virtual string AdminPassword
        {
            get { return GetParameterValue(x => x.AdminPassword); }
            set { SetParameterValue(x => x.AdminPassword, value); }
        }

        [DataMember(EmitDefaultValue = false)]
        public virtual string UserPassword
        {
            get { return GetParameterValue(x => x.UserPassword); }
            set { SetParameterValue(x => x.UserPassword, value); }
        }

        /// <summary>
        /// With EmitDefaultValue false, an unlocked (false) state is not written at all.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public virtual bool UserPasswordLocked
        {
            get { return GetParameterValue(x => x.UserPasswordLocked); }
            set { SetParameterValue(x => x.UserPasswordLocked, value); }
        }

        [DataMember(EmitDefaultValue = false)]
        public DateTime LastAccess { get; set; }

        /// <summary>
        /// Location itself is excluded from storage and serialization, so these three forwarding
        /// properties are what carry its values.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public double Latitude
        {
            get => Location.Latitude;
            set => Location.Latitude = value;
        }

        [DataMember(EmitDefaultValue = false)]
        public double Longitude
        {
            get => Location.Longitude;
            set => Location.Longitude = value;
        }

        [DataMember(EmitDefaultValue = false)]
        public string StreetAddress
        {
            get => Location.StreetAddress;
            set => Location.StreetAddress = value;
        }

        /// <summary>
        /// SQLite skips this object; it is stored through ControllerScenesString instead.
        /// </summary>
        [Ignore]
        [DataMember(EmitDefaultValue = false)]
        public ControllerScenes ControllerScenes { get; set; }

        /// <summary>
        /// JSON bridge for the scenes column. A null ControllerScenes serializes to "null", and
        /// reading "null" back sets it to null again. Null or empty input leaves the current scenes
        /// untouched, and malformed JSON is logged and rethrown.
        /// </summary>
        public string ControllerScenesString
        {
            get
            {
                return JsonConvert.SerializeObject(ControllerScenes);
            }
            set
            {
                try
                {
                    if (!string.IsNullOrEmpty(value))
                    {
                        ControllerScenes = JsonConvert.DeserializeObject<ControllerScenes>(value);
                    }
                }
                catch (Exception e)
                {
                    Logger.Current.Exception("ControllerScenesString", e);
                    throw;
                }
            }
        }

        [Ignore]
        [IgnoreDataMember]
        public Location Location { get; private set; }

        /// <summary>
        /// Foreign key paired with the ManyToOne Project below; neither is part of the data
        /// contract.
        /// </summary>
        [ForeignKey(typeof(Project))]
        [IgnoreDataMember]
        public int? ProjectId { get; set; }

        [IgnoreDataMember]
        [ManyToOne]
        public Project Project { get; set; }
        #endregion

        #region private methods
        /// <summary>
        /// Takes the property name from the lambda, so x =&gt; x.FwVersion looks up the parameter
        /// registered as "FwVersion".
        /// </summary>
        public VersionParameter GetVersionParameter(Expression<Func<IControllerInfoParameterSet, string>> versionPropertyExpression)
        {
            string propertyName = ExpressionHelper.GetPropertyName(versionPropertyExpression);

            return GetVersionParameter(propertyName);
        }

        private VersionParameter GetVersionParameter(string parameterName)
        {
            // Version parameters are stored under the byte[] parameter type and cast down to
            // VersionParameter here.
            return (VersionParameter)GetParameter<byte[]>(parameterName);
        }

        private string GetVersionParameterValueAsString(Expression<Func<IControllerInfoParameterSet, string>> versionPropertyExpression)
        {
            // In stub mode the version is held as a plain string parameter; otherwise the
            // VersionParameter is converted to a string through its explicit conversion.
            if (IsStubMode)
            {
                return GetParameterValue(versionPropertyExpression);
            }

            return (string)GetVersionParameter(versionPropertyExpression);
        }

        private void SetVersionParameterValueAsString(Expression<Func<IControllerInfoParameterSet, string>> versionPropertyExpression, string value)
        {
            if (IsStubMode)
            {
                SetParameterValue(versionPropertyExpression, value);
            }
            else
            {
                // Version.Parse needs at least major.minor: "1.2" and "1.2.3" parse, "1" throws
                // ArgumentException, "abc" throws FormatException and null throws
                // ArgumentNullException.
                GetVersionParameter(versionPropertyExpression).Version = Version.Parse(value);
            }
        }

        /// <summary>
        /// A string read of a version parameter always forces a fetch with GetAsync(true) before
        /// converting. Any other name or type goes to the base. The cast goes through object
        /// because string cannot be converted to a generic type directly.
        /// </summary>
        protected override async Task<TParameterValue> ReadParameterAsync<TParameterValue>(string parameterName)
        {
            if (IsVersionParameter(parameterName) && typeof(TParameterValue) == typeof(string))
            {
                var parameter = GetVersionParameter(parameterName);

                await parameter.GetAsync(true);

                return (TParameterValue)(object)(string)parameter;
            }
            else
            {
                return await base.ReadParameterAsync<TParameterValue>(parameterName);
            }
        }

        /// <summary>
        /// Sends the Version value already set by SetVersionParameterValueAsString; other names or
        /// types use the base write.
        /// </summary>
        protected override Task<bool> WriteParameterAsync<TParameterValue>(string parameterName)
        {
            if (IsVersionParameter(parameterName) && typeof(TParameterValue) == typeof(string))
            {
                var parameter = GetVersionParameter(parameterName);
                return parameter.SetAsync(parameter.Value);
            }
            else
            {
                return base.WriteParameterAsync<TParameterValue>(parameterName);
            }
        }

        /// <summary>
        /// Must match the keys registered for the two version parameters in the factory
        /// constructor.
        /// </summary>
        private bool IsVersionParameter(string parameterName)
        {
            return parameterName == "FwVersion" || parameterName == "HwVersion";
        }
        #endregion


    }
}
