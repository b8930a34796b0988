/*
 * Defines the MvvmCross messenger messages that components publish to announce NFC reader
 * selection and updates, configuration reads, changes and resets, an astro dim feature change and
 * the end of an import. Each one derives from MvxMessage and hands the sender to the base
 * constructor. Messages that carry data expose it as public fields set once in the constructor,
 * and the others carry only the sender.
 */
using Syrovio.TFTBackend.ConfigurationService.Contracts;
using Syrovio.TFTBackend.NfcService.NfcDataTypes;
using MvvmCross.Plugin.Messenger;

namespace Syrovio.TFTBackend.Messaging
{
    namespace Events
    {
        public class OnNfcReaderChangedEvent : MvxMessage
        {
            public NfcReaderType ReaderTypeSelected;

            public OnNfcReaderChangedEvent(object sender, NfcReaderType type) : base(sender)
            {
                ReaderTypeSelected = type;
            }
        }

        public class OnNfcReaderUpdateEvent : MvxMessage
        {
            public OnNfcReaderUpdateEvent(object sender) : base(sender)
            {
            }
        }

        public class OnConfigurationPropertiesReadEvent : MvxMessage
        {
            public OnConfigurationPropertiesReadEvent(object sender) : base(sender)
            {
            }
        }

        public class ConfigurationChangedEvent : MvxMessage
        {
            /// <summary>
            /// The configuration instance exactly as passed in; the constructor does not check it
            /// for null.
            /// </summary>
            public IConfiguration Configuration;

            public ConfigurationChangedEvent(object sender, IConfiguration conf) : base(sender)
            {
                Configuration = conf;
            }
        }
        public class ConfigurationResetEvent : MvxMessage
        {
            /// <summary>
            /// Tells subscribers whether a reset is required; the message is published either way,
            /// so handlers must test this flag.
            /// </summary>
            public bool ConfigurationResetNeeded;

            public ConfigurationResetEvent(object sender, bool ResetNeeded) : base(sender)
            {
                ConfigurationResetNeeded = ResetNeeded;
            }
        }

        public class AstroDimFeatureChangedEvent : MvxMessage
        {
            public AstroDimFeatureChangedEvent(object sender) : base(sender)
            {
            }
        }

        public class OsrtupImportFinished : MvxMessage
        {
            public OsrtupImportFinished(object sender) : base(sender)
            {
            }
        }


    }
}
