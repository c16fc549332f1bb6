/*
 * Holds the network settings for one gate interface, with subclasses for wired and Wi-Fi
 * interfaces. Each setter stores its value and then raises PropertyChanged with the property name
 * from CallerMemberName, even when the value is unchanged. Subclasses give their kind by
 * overriding type, which ToString uses to choose a label. A marker attribute is also declared,
 * together with a contract resolver bound to it through IgnoreContractResolver.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using garsaro.shared.Attributes;
using garsaro.shared.GraphQL.Attributes;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace garsaro.shared.GateModel
{
    public class GateInterfaceSettings : GateInterfaceId, INotifyPropertyChanged
    {
        /// <summary>
        /// A new interface starts disabled, with DHCP on and no addresses set.
        /// </summary>
        private bool _enabled = false;
        private bool _dhcp = true;
        private string _address;
        private string _submask;
        private string _dnsaddress;
        private string _gateway;

        /// <summary>
        /// The base returns None. GateWiredSettings returns Wired and GateWifiSettings returns
        /// Wifi; nothing here returns LTE.
        /// </summary>
        public virtual NetworkSupport type { get { return NetworkSupport.None; } }

        [Title("Enabled"),
            Description("Enabled network")]
        [GraphQLProperty(true, GraphQLPropertyFlags.CommandRequestInput, true)]
        public bool enabled
        {
            get { return _enabled; }
            set { _enabled = value; OnPropertyChanged(); }
        }

        [Title("DHCP"),
            Description("Get address via DHCP")]
        [GraphQLProperty(true, GraphQLPropertyFlags.CommandRequestInput, true)]
        public bool dhcp
        {
            get { return _dhcp; }
            set { _dhcp = value; OnPropertyChanged(); }
        }

        [Title("IPv4 Address"),
            Description("IPv4 Address of network interface")]
        [GraphQLProperty(true, GraphQLPropertyFlags.CommandRequestInput, true)]
        public string address
        {
            get { return _address; }
            set
            {
                _address = value;
                OnPropertyChanged();
            }
        }

        [Title("IPv4 Submask"),
            Description("IPv4 Submask")]
        [GraphQLProperty(true, GraphQLPropertyFlags.CommandRequestInput, true)]
        public string submask
        {
            get { return _submask; }
            set
            {
                _submask = value;
                OnPropertyChanged();
            }
        }

        [Title("DNS Address"),
            Description("DNS Address")]
        [GraphQLProperty(true, GraphQLPropertyFlags.CommandRequestInput, true)]
        public string dnsaddress
        {
            get { return _dnsaddress; }
            set
            {
                _dnsaddress = value;
                OnPropertyChanged();
            }
        }

        [Title("Default gateway"),
            Description("Default Gateway")]
        [GraphQLProperty(true, GraphQLPropertyFlags.CommandRequestInput, true)]
        public string gateway
        {
            get { return _gateway; }
            set
            {
                _gateway = value;
                OnPropertyChanged();
            }
        }



        public GateInterfaceSettings()
        {
        }

        /// <summary>
        /// Labels the interface by type and inherited id: a GateWifiSettings with id 2 prints "Wifi
        /// 2", while a base instance (type None) falls through to "interface 2".
        /// </summary>
        public override string ToString()
        {
            switch (type)
            {
                case NetworkSupport.Wired:
                    return $"Wired {id}";
                case NetworkSupport.Wifi:
                    return $"Wifi {id}";
                case NetworkSupport.LTE:
                    return $"4G {id}";
            }
            return $"interface {id}";
        }

        #region property change

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string name = null)
        {
            // The handler is copied to a local first, so a subscriber removed on another thread
            // between the null check and the call cannot cause a null reference.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion

    }

    /// <summary>
    /// Carries no data; it only marks fields or properties for the resolver below.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = true)]
    public class ExcludeFromSettingsAttribute : Attribute
    {
        public ExcludeFromSettingsAttribute()
        {
        }
    }

    /// <summary>
    /// Adds nothing to the generic resolver except fixing its type argument to
    /// ExcludeFromSettingsAttribute.
    /// </summary>
    public class IgnoreSettingContractResolver : Attributes.IgnoreContractResolver<ExcludeFromSettingsAttribute>
    {
        public IgnoreSettingContractResolver():base()
        {
        }
    } 

    public class GateWiredSettings : GateInterfaceSettings
    {
        private int? _vlanid;

        public override NetworkSupport type { get{ return NetworkSupport.Wired; } }

        /// <summary>
        /// Unlike the base properties, vlanid has no Title, Description or GraphQL attributes, and
        /// it may be null.
        /// </summary>
        public int? vlanid
        {
            get { return _vlanid; }
            set
            {
                _vlanid = value;
                OnPropertyChanged();
            }
        }
    }

    public class GateWifiSettings : GateInterfaceSettings
    {
        private string _psk;
        private string _ssid;

        /// <summary>
        /// Like vlanid, psk and ssid have no Title or GraphQL attributes but raise PropertyChanged
        /// the same way as the base setters.
        /// </summary>
        public string psk
        {
            get => _psk;
            set
            {
                _psk = value;
                OnPropertyChanged();
            }
        }

        public string ssid
        {
            get => _ssid;
            set
            {
                _ssid = value;
                OnPropertyChanged();
            }
        }

        public override NetworkSupport type
        {
            get
            {
                return NetworkSupport.Wifi;
            }

        }
    }
}
