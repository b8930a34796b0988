using System;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Scenes;
using Syrovio.Bt.Core.Events;
using Syrovio.Bt.Core.Helpers;
using Syrovio.Bt.Core.Models.App;
using Syrovio.Bt.Core.Utils;
using Prism.Events;
using SQLite;
using SQLiteNetExtensions.Attributes;

// ReSharper disable VirtualMemberCallInConstructor

namespace Syrovio.Bt.Core.ControllerCommunication.Controller
{
    /// <summary>
    /// Class defining properties of a controller
    /// </summary>
    [DataContract(Name = "ControllerInfo", Namespace = "http://schemas.syrovio.example/2017/03/LUXeye")]
    public class ControllerInfo : ParameterSet<IControllerInfoParameterSet>, IControllerInfoParameterSet
    {
        private readonly IEventAggregator _eventAggregator = ServiceUtils.GetService<IEventAggregator>();
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ControllerInfo"/> class.
        /// </summary>
        public ControllerInfo()
        {
            Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ControllerInfo"/> class.
        /// </summary>
        /// <param name="controllerInfo">The controller information.</param>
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
            BtFwVersion = controllerInfo.BtFwVersion;

            AdminPassword = controllerInfo.AdminPassword;
            UserPassword = controllerInfo.UserPassword;
            UserPasswordLocked = controllerInfo.UserPasswordLocked;
            LastAccess = controllerInfo.LastAccess;
            ControllerScenes = controllerInfo.ControllerScenes;
            ControllerScenesGroupcast = controllerInfo.ControllerScenesGroupcast;
            Location = controllerInfo.Location;
            Project = controllerInfo.Project;
            ProjectId = controllerInfo.ProjectId;
            ControllerScenesString = controllerInfo.ControllerScenesString;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ControllerInfo"/> class.
        /// </summary>
        /// <param name="parameterFactory">The parameter factory.</param>
        public ControllerInfo(IParameterFactory parameterFactory) : base(parameterFactory)
        {
            if (parameterFactory == null)
            {
                throw new ArgumentNullException(nameof(parameterFactory));
            }

            Initialize();

            Parameters.Add(
                nameof(FwVersion),
                parameterFactory.CreateVersionParameter(ControllerInfoPropertyIds.FwVersion));
            Parameters.Add(
                nameof(HwVersion),
                parameterFactory.CreateVersionParameter(ControllerInfoPropertyIds.HwVersion));
            Parameters.Add(
                nameof(BtFwVersion),
                parameterFactory.CreateVersionParameter(ControllerInfoPropertyIds.BtModule));
            Parameters.Add(
                nameof(Name),
                parameterFactory.CreateParameter<string>(ControllerInfoPropertyIds.Name));
            Parameters.Add(
                nameof(Gtin),
                parameterFactory.CreateParameter<string>(ControllerInfoPropertyIds.GTIN));
            Parameters.Add(
                nameof(SerialNumber),
                parameterFactory.CreateParameter<string>(ControllerInfoPropertyIds.SerialNumber));
            Parameters.Add(
                nameof(Description),
                parameterFactory.CreateParameter<string>(ControllerInfoPropertyIds.Description));
            Parameters.Add(
                nameof(AdminPassword),
                parameterFactory.CreateAdminPasswordParameter());
            Parameters.Add(
                nameof(UserPassword),
                parameterFactory.CreateUserPasswordParameter());
            Parameters.Add(
                nameof(UserPasswordLocked),
                parameterFactory.CreateParameter<bool>(ControllerInfoPropertyIds.UserPasswordLockedState));

            ControllerScenes = new ControllerScenes(parameterFactory);
            ControllerScenesGroupcast = new ControllerScenesGroupcast(parameterFactory);

        }

        [OnDeserializing]
        protected void OnDeserializing(StreamingContext context)
        {
            Initialize();
        }
        #endregion

        #region Methods

        protected void Initialize()
        {
            Location = new Location();
            UserName = string.Empty;
        }

        #endregion

        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        [DataMember, PrimaryKey]
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        [DataMember]
        public ControllerTypes Type { get; set; }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        [DataMember]
        public virtual string Name
        {
            get
            {
                return Utils.Utils.DecodeName(
                    this.GetParameterValue(x => x.Name));
            }

            set
            {
                this.SetParameterValue(x => x.Name, Utils.Utils.EncodeName(value));
                (_eventAggregator ?? ServiceUtils.GetService<IEventAggregator>()).GetEvent<ControllerNameChangedEvent>().Publish();
            }
        }

        /// <summary>
        /// Gets the name of the user.
        /// </summary>
        /// <value>
        /// The name of the user.
        /// </value>
        [DataMember]
        public virtual string UserName { get; set; }

        /// <summary>
        /// Gets or sets the device information description.
        /// </summary>
        /// <value>
        /// The device information description.
        /// </value>
        [DataMember(EmitDefaultValue = false)]
        public virtual string Description
        {
            get { return this.GetParameterValue(x => x.Description); }
            set { this.SetParameterValue(x => x.Description, value); }
        }

        /// <summary>
        /// Gets or sets the GTIN.
        /// </summary>
        /// <value>
        /// The GTIN.
        /// </value>
        [DataMember]
        public virtual string Gtin
        {
            get { return this.GetParameterValue(x => x.Gtin); }
            set { this.SetParameterValue(x => x.Gtin, value); }
        }

        /// <summary>
        /// Gets or sets the serial number.
        /// </summary>
        /// <value>
        /// The serial number.
        /// </value>
        [DataMember]
        public virtual string SerialNumber
        {
            get { return this.GetParameterValue(x => x.SerialNumber); }
            set { this.SetParameterValue(x => x.SerialNumber, value); }
        }

        /// <summary>
        /// Gets or sets the firmware version.
        /// </summary>
        /// <value>
        /// The firmware version.
        /// </value>
        [DataMember]
        public virtual string FwVersion
        {
            get { return GetVersionParameterValueAsString(x => x.FwVersion); }
            set { SetVersionParameterValueAsString(x => x.FwVersion, value); }
        }

        /// <summary>
        /// Gets or sets the hardware version.
        /// </summary>
        /// <value>
        /// The hardware version.
        /// </value>
        [DataMember]
        public virtual string HwVersion
        {
            get { return GetVersionParameterValueAsString(x => x.HwVersion); }
            set { SetVersionParameterValueAsString(x => x.HwVersion, value); }
        }

        /// <summary>
        /// Gets or sets the Bluetooth module software version.
        /// </summary>
        /// <value>
        /// The Bluetooth module software version.
        /// </value>
        [DataMember]
        public virtual string BtFwVersion
        {
            get { return GetVersionParameterValueAsString(x => x.BtFwVersion); }
            set { SetVersionParameterValueAsString(x => x.BtFwVersion, value); }
        }

        /// <summary>
        /// Gets or sets the admin password.
        /// </summary>
        /// <value>
        /// The admin password.
        /// </value>
        [DataMember(EmitDefaultValue = false)]
        public virtual string AdminPassword
        {
            get { return this.GetParameterValue(x => x.AdminPassword); }
            set { this.SetParameterValue(x => x.AdminPassword, value); }
        }

        /// <summary>
        /// Gets or sets the user password.
        /// </summary>
        /// <value>
        /// The user password.
        /// </value>
        [DataMember(EmitDefaultValue = false)]
        public virtual string UserPassword
        {
            get { return this.GetParameterValue(x => x.UserPassword); }
            set { this.SetParameterValue(x => x.UserPassword, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating if the password is locked.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [user password locked]; otherwise, <c>false</c>.
        /// </value>
        [DataMember(EmitDefaultValue = false)]
        public virtual bool UserPasswordLocked
        {
            get { return this.GetParameterValue(x => x.UserPasswordLocked); }
            set { this.SetParameterValue(x => x.UserPasswordLocked, value); }
        }

        /// <summary>
        /// Gets or sets the last access.
        /// </summary>
        /// <value>
        /// The last access.
        /// </value>
        [DataMember(EmitDefaultValue = false)]
        public DateTime LastAccess { get; set; }

        /// <summary>
        /// Gets or sets the location latitude.
        /// </summary>
        /// <value>
        /// The latitude.
        /// </value>
        [DataMember(EmitDefaultValue = false)]
        public double Latitude
        {
            get
            {
                return Location.Latitude;
            }

            set
            {
                Location.Latitude = value;
            }
        }

        /// <summary>
        /// Gets or sets the location longitude.
        /// </summary>
        /// <value>
        /// The longitude.
        /// </value>
        [DataMember(EmitDefaultValue = false)]
        public double Longitude
        {
            get
            {
                return Location.Longitude;
            }

            set
            {
                Location.Longitude = value;
            }
        }

        /// <summary>
        /// Gets or sets the street address.
        /// </summary>
        /// <value>
        /// The location street address.
        /// </value>
        [DataMember(EmitDefaultValue = false)]
        public string StreetAddress
        {
            get
            {
                return Location.StreetAddress;
            }

            set
            {
                Location.StreetAddress = value;
            }
        }

        /// <summary>
        /// Gets or sets the controller scenes.
        /// </summary>
        /// <value>
        /// The controller scenes.
        /// </value>
        [Ignore, DataMember(EmitDefaultValue = false)]
        public virtual ControllerScenes ControllerScenes { get; set; }

        /// <summary>
        /// Gets or sets the controller scenes as a serialized string.
        /// </summary>
        /// <value>
        /// The controller scenes serialized string.
        /// </value>
        public string ControllerScenesString
        {
            get => JsonConvert.SerializeObject(ControllerScenes);
            set
            {
                try
                {
                    if (!String.IsNullOrEmpty(value))
                    {
                        ControllerScenes = JsonConvert.DeserializeObject<ControllerScenes>(value);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Current.Exception(nameof(ControllerScenesString), ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Gets or sets the Groupcast controller scenes.
        /// </summary>
        /// <value>
        /// The Groupcast controller scenes.
        /// </value>
        [Ignore, DataMember(EmitDefaultValue = false)]
        public virtual ControllerScenesGroupcast ControllerScenesGroupcast { get; set; }

        /// <summary>
        /// Gets or sets the Groupcast controller scenes as a serialized string.
        /// </summary>
        /// <value>
        /// The controller scenes Groupcast serialized string.
        /// </value>
        public string ControllerScenesGroupcastString
        {
            get => JsonConvert.SerializeObject(ControllerScenesGroupcast);
            set
            {
                try
                {
                    if (!String.IsNullOrEmpty(value))
                    {
                        ControllerScenesGroupcast = JsonConvert.DeserializeObject<ControllerScenesGroupcast>(value);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Current.Exception(nameof(ControllerScenesGroupcastString), ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Gets or sets the controller location.
        /// </summary>
        /// <value>
        /// The location.
        /// </value>
        [Ignore, IgnoreDataMember]
        public Location Location { get; private set; }

        [ForeignKey(typeof(Project)), IgnoreDataMember]
        public int? ProjectId { get; set; }

        [ManyToOne, IgnoreDataMember]
        public Project Project { get; set; }

        #region Version

        /// <summary>
        /// Gets the version parameter.
        /// </summary>
        /// <param name="versionPropertyExpression">The version property expression.</param>
        /// <returns>The version parameter.</returns>
        public VersionParameter GetVersionParameter(
            System.Linq.Expressions.Expression<Func<IControllerInfoParameterSet, string>> versionPropertyExpression)
        {
            var parameterName = ExpressionHelper.GetPropertyName(versionPropertyExpression);
            return GetVersionParameter(parameterName);
        }

        private VersionParameter GetVersionParameter(string parameterName)
        {
            return (VersionParameter)GetParameter<byte[]>(parameterName);
        }

        private string GetVersionParameterValueAsString(
            System.Linq.Expressions.Expression<Func<IControllerInfoParameterSet, string>> versionPropertyExpression)
        {
            if (IsStubMode)
            {
                return this.GetParameterValue(versionPropertyExpression);
            }

            return (string)GetVersionParameter(versionPropertyExpression);
        }

        private void SetVersionParameterValueAsString(
            System.Linq.Expressions.Expression<Func<IControllerInfoParameterSet, string>> versionPropertyExpression,
            string value)
        {
            if (IsStubMode)
            {
                this.SetParameterValue(versionPropertyExpression, value);
            }
            else
            {
                GetVersionParameter(versionPropertyExpression).Version = Version.Parse(value);
            }
        }
        #endregion

        protected override async Task<(bool, TParameterValue)> ReadParameterAsync<TParameterValue>(string parameterName)
        {
            if (IsVersionParameter(parameterName) && typeof(TParameterValue) == typeof(string))
            {
                var parameter = GetVersionParameter(parameterName);

                var result = await parameter.GetAsync(true);

                return (result.Item1, (TParameterValue)(object)(string)parameter);
            }

            return await base.ReadParameterAsync<TParameterValue>(parameterName);
        }

        protected override Task<bool> WriteParameterAsync<TParameterValue>(string parameterName)
        {
            if (IsVersionParameter(parameterName) && typeof(TParameterValue) == typeof(string))
            {
                var parameter = GetVersionParameter(parameterName);
                var result = parameter.Value;
                return parameter.SetAsync(result);
            }

            return base.WriteParameterAsync<TParameterValue>(parameterName);
        }

        private bool IsVersionParameter(string parameterName)
        {
            return parameterName == nameof(FwVersion) || parameterName == nameof(HwVersion) || parameterName == nameof(BtFwVersion);
        }
    }
}
