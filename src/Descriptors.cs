using System;
using System.Configuration;
using System.IO.Ports;
using System.Linq;
using System.Text;

namespace ZMonitor
{
  /// <summary>
  /// Base class of the communication config
  /// </summary>
  public abstract class CommConfig
  {
    /// <summary>
    /// Connection type
    /// </summary>
    protected DeviceConnectionType type;

    /// <summary>
    /// Constructor
    /// </summary>
    public CommConfig()
    {
    }

    /// <summary>
    /// Connection type
    /// </summary>
    public DeviceConnectionType Type
    {
      get
      {
        return type;
      }
    }

    /// <summary>
    /// Created instance from string oconfiguration
    /// </summary>
    /// <param name="t">Connection type</param>
    /// <param name="conn_conf">String configuration</param>
    /// <returns>Instance of communication config</returns>
    public static CommConfig Instance(DeviceConnectionType t, string conn_conf)
    {
      // Each connection type has its own subclass; any other type value yields null, and callers
      // must check for it.
      if (t == DeviceConnectionType.MODBUS_RTU)
        return new SerialCommConfig(conn_conf);
      else if (t == DeviceConnectionType.MODBUS_TCP)
        return new TcpCommConfig(conn_conf);
      else if (t == DeviceConnectionType.MODBUS_RTU_OVER_TCP)
        return new RtuOverTcpCommConfig(conn_conf);
      return null;
    }

    /// <summary>
    /// Get connection description from string conf
    /// </summary>
    /// <param name="t">Connection type</param>
    /// <param name="conn_conf">String configuration</param>
    /// <returns>Description</returns>
    public static string GetConnectionDescription(DeviceConnectionType t, string conn_conf)
    {
      // An unknown connection type gives an empty description rather than an exception.
      CommConfig cc = Instance(t, conn_conf);
      if (cc != null)
        return cc.ConnectionDescription;
      else
        return "";
    }
    /// <summary>
    /// Connection description string
    /// </summary>
    public abstract string ConnectionDescription
    {
      get;
    }
  }

  /// <summary>
  /// Serial port communication config
  /// </summary>
  public class SerialCommConfig : CommConfig
  {
    private string port_name;
    private int baudrate;
    private int databits;
    private Parity parity;
    private StopBits stopbits;
    private Handshake handshake;
    /// <summary>
    /// Data bits
    /// </summary>
    public int Databits
    {
      get
      {
        return databits;
      }
    }
    /// <summary>
    /// Parity check
    /// </summary>
    public Parity Parity
    {
      get
      {
        return parity;
      }
    }
    /// <summary>
    /// Stopbits
    /// </summary>
    public StopBits Stopbits
    {
      get
      {
        return stopbits;
      }
    }
    /// <summary>
    /// Handshake type
    /// </summary>
    public Handshake Handshake
    {
      get
      {
        return handshake;
      }
    }

    /// <summary>
    /// Baudrate
    /// </summary>
    public int Baudrate
    {
      get
      {
        return baudrate;
      }
      set
      {
        baudrate = value;
      }
    }
    /// <summary>
    /// Port name
    /// </summary>
    public string PortName
    {
      get
      {
        return port_name;
      }
      set
      {
        port_name = value;
      }
    }

    /// <summary>
    /// Constructor, creates instance from string configuration
    /// </summary>
    /// <param name="conf">String configuration - see <see cref="ConfigString"/></param>
    public SerialCommConfig(string conf)
    {
      type = DeviceConnectionType.MODBUS_RTU;
      // Keys missing from the string fall back to these defaults, so an empty string gives 9600
      // baud, 8 data bits, parity 0, stop bits 2 and handshake 0 with no port name.
      baudrate = Utility.GetConfigIntValue(conf, "BAUD", 9600);
      databits = Utility.GetConfigIntValue(conf, "DATA", 8);
      // Enums are stored as their integer values, so the casts here must match the casts in
      // ConfigString for a round trip to return the same settings.
      parity = (Parity)Utility.GetConfigIntValue(conf, "PARITY", 0);
      // The default of 2 maps to StopBits.Two, not one stop bit.
      stopbits = (StopBits)Utility.GetConfigIntValue(conf, "STOP", 2);
      handshake = (Handshake)Utility.GetConfigIntValue(conf, "HANDSHAKE", 0);
      port_name = Utility.GetConfigStringValue(conf, "PORT", "");
    }

    /// <summary>
    /// Configuration data to save as string - ready to reconstruct from the configuration
    /// </summary>
    public string ConfigString
    {
      get
      {
        StringBuilder b = new StringBuilder("");
        // Pairs are separated by single spaces, so a port name containing a space would not read
        // back as written.
        b.AppendFormat("PORT={0} ", this.port_name);
        b.AppendFormat("DATA={0} ", this.databits);
        b.AppendFormat("BAUD={0} ", this.baudrate);
        b.AppendFormat("PARITY={0} ", (int)this.parity);
        b.AppendFormat("STOP={0} ", (int)this.stopbits);
        // Every key read by the constructor is written here; adding a setting means adding it in
        // both places.
        b.AppendFormat("HANDSHAKE={0}", (int)this.handshake);
        return b.ToString();
      }
    }

    /// <summary>
    /// Connection description string
    /// </summary>
    public override string ConnectionDescription
    {
      get
      {
        return "Modbus RTU " + this.PortName + " " + this.Baudrate.ToString() + "bps";
      }
    }
  };

  /// <summary>
  /// Settings for communication with modbus over TCP
  /// </summary>
  public class TcpCommConfig : CommConfig
  {
    private string remote_host;
    private int tcp_port;
    /// <summary>
    /// Port
    /// </summary>
    public int TcpPort
    {
      get
      {
        return tcp_port;
      }
      set
      {
        tcp_port = value;
      }
    }

    /// <summary>
    /// Host name
    /// </summary>
    public string Host
    {
      get
      {
        return remote_host;
      }
      set
      {
        remote_host = value;
      }
    }

    /// <summary>
    /// Constructor, creates instance from string configuration
    /// </summary>
    /// <param name="config">String configuration - see <see cref="ConfigString"/></param>
    public TcpCommConfig(string config)
    {
      this.type = DeviceConnectionType.MODBUS_TCP;
      this.remote_host = Utility.GetConfigStringValue(config, "HOST", "");
      // Without a PORT key the standard Modbus TCP port 502 is used.
      this.tcp_port = Utility.GetConfigIntValue(config, "PORT", 502);
    }

    /// <summary>
    /// Configuration data to save as string - ready to reconstruct from the configuration
    /// </summary>
    public string ConfigString
    {
      get
      {
        StringBuilder b = new StringBuilder("");
        // Same key names as the RTU-over-TCP form, so this string can be parsed by either class;
        // only the connection type passed to Instance decides which.
        b.AppendFormat("HOST={0} ", this.remote_host);
        b.AppendFormat("PORT={0} ", this.tcp_port);
        return b.ToString();
      }
    }

    /// <summary>
    /// Connection description string
    /// </summary>
    public override string ConnectionDescription
    {
      get
      {
        return "Modbus TCP " + this.Host + " " + this.TcpPort.ToString();
      }
    }
  };

  /// <summary>
  /// Settings for communication modbus rto over TCP
  /// </summary>
  public class RtuOverTcpCommConfig : CommConfig
  {
    private string remote_host;
    private int tcp_port;

    /// <summary>
    /// Port
    /// </summary>
    public int TcpPort
    {
      get
      {
        return tcp_port;
      }
      set
      {
        tcp_port = value;
      }
    }

    /// <summary>
    /// Host name
    /// </summary>
    public string Host
    {
      get
      {
        return remote_host;
      }
      set
      {
        remote_host = value;
      }
    }

    /// <summary>
    /// Constructor, creates instance from string configuration
    /// </summary>
    /// <param name="config">String configuration - see <see cref="ConfigString"/></param>
    public RtuOverTcpCommConfig(string config)
    {
      this.type = DeviceConnectionType.MODBUS_RTU_OVER_TCP;
      this.remote_host = Utility.GetConfigStringValue(config, "HOST", "");
      // Also defaults to 502 when PORT is absent.
      this.tcp_port = Utility.GetConfigIntValue(config, "PORT", 502);
    }

    /// <summary>
    /// Configuration data to save as string - ready to reconstruct from the configuration
    /// </summary>
    public string ConfigString
    {
      get
      {
        StringBuilder b = new StringBuilder("");
        b.AppendFormat("HOST={0} ", this.remote_host);
        b.AppendFormat("PORT={0} ", this.tcp_port);
        return b.ToString();
      }
    }

    /// <summary>
    /// Connection description string
    /// </summary>
    public override string ConnectionDescription
    {
      get
      {
        return "Modbus RTU over TCP " + this.Host + " " + this.TcpPort.ToString();
      }
    }
  };

  /// <summary>
  /// Device register 
  /// </summary>
  public class DeviceRegisterDescriptor
  {
    string name;
    DeviceRegisterType type;
    ushort address;
    string short_description;
    string long_description;
    int min_value;
    int max_value;
    string bit_on_text;
    string bit_off_text;
    string display_format;
    string long_data_part;
    ushort long_data_second_address;
    int counter_mode;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="n">Handle value</param>
    /// <param name="a">Register address</param>
    /// <param name="t">Register type</param>
    /// <param name="short_d">Short description</param>
    /// <param name="long_d">Long description</param>
    /// <param name="min">Minimal value</param>
    /// <param name="max">Maximal value</param>
    /// <param name="bitSetTxt">Bit1 text</param>
    /// <param name="bitClrTxt">Bit0 text</param>
    /// <param name="dispformat">Display format</param>
    /// <param name="long_part">Long part type (H, L, empty)</param>
    /// <param name="second_reg_a">Second high/low register address</param>
    /// <param name="is_counter">Counter mode</param>
    public DeviceRegisterDescriptor(string n, int a, int t, string short_d, string long_d, int min, int max, string bitSetTxt, string bitClrTxt, string dispformat, string long_part, int second_reg_a, int is_counter)
    {
      name = n;
      // The integer is cast without range checking, so a value with no named DeviceRegisterType
      // member is kept as is.
      type = (DeviceRegisterType)t;
      // The address and second address are truncated to 16 bits; for example 65537 becomes 1.
      address = (ushort)a;
      short_description = short_d;
      long_description = long_d;
      min_value = min;
      max_value = max;
      bit_on_text = bitSetTxt;
      bit_off_text = bitClrTxt;
      display_format = dispformat;
      // Only "L" or "H" mark half of a 32-bit pair; any other text, including null or lower case,
      // means a single register.
      long_data_part = long_part;
      long_data_second_address = (ushort)second_reg_a;
      counter_mode = is_counter;
    }
    /// <summary>
    /// Register handle
    /// </summary>
    public string Name
    {
      get
      {
        return name;
      }
    }
    /// <summary>
    /// Register type
    /// </summary>
    public DeviceRegisterType Type
    {
      get
      {
        return type;
      }
    }
    /// <summary>
    /// Modbus address
    /// </summary>
    public ushort Address
    {
      get
      {
        return address;
      }
    }
    /// <summary>
    /// Description
    /// </summary>
    public string Description
    {
      get
      {
        return this.short_description;
      }
    }
    /// <summary>
    /// Long description
    /// </summary>
    public string LongDescription
    {
      get
      {
        return this.long_description;
      }
    }
    /// <summary>
    /// Value range
    /// </summary>
    public int[] Range
    {
      get
      {
        // Index 0 is the minimum and index 1 the maximum; a new array is returned on each read, so
        // changing it does not affect the descriptor.
        return new int[] { min_value, max_value };
      }
      set
      {
        // The setter expects at least two elements and throws on a shorter array.
        min_value = value[0];
        max_value = value[1];
      }
    }
    /// <summary>
    /// Value for bit1/0
    /// </summary>
    public string[] BoolText
    {
      get
      {
        // Index 0 is the text for a cleared bit and index 1 the text for a set bit, so a bit value
        // can index the array directly.
        return new string[] { bit_off_text, bit_on_text };
      }
    }
    /// <summary>
    /// Display format for numeric values
    /// </summary>
    public string DisplayFormat
    {
      get
      {
        return display_format;
      }
    }
    /// <summary>
    /// Register is doubled to create 32bit
    /// </summary>
    public bool IsDoubledRegister
    {
      get
      {
        return long_data_part == "L" || long_data_part == "H";
      }
    }
    /// <summary>
    /// Register is low part of 32bit pair
    /// </summary>
    public bool IsLowPartOfDoubledRegister
    {
      get
      {
        return long_data_part == "L";
      }
    }
    /// <summary>
    /// Register is high part of 32bit pair
    /// </summary>
    public bool IsHighPartOfDoubledRegister
    {
      get
      {
        return long_data_part == "H";
      }
    }
    /// <summary>
    /// Address of low/high second register to create 32bit value
    /// </summary>
    public ushort LongDataSecondRegisterAddress
    {
      get
      {
        return long_data_second_address;
      }
    }
    /// <summary>
    /// Identifier is unique string value which identifies the register
    /// </summary>
    public string Identifier
    {
      get
      {
        // Type and address together form the identifier, so registers of different types may share
        // an address without colliding.
        return CreateIdentifier((int)this.type, this.address);
      }
    }
    /// <summary>
    /// Create register identifier
    /// </summary>
    /// <param name="type">Type</param>
    /// <param name="addr">Address</param>
    /// <returns>Registers identifier</returns>
    public static string CreateIdentifier(int type, ushort addr)
    {
      // For example type 3 and address 100 give "3_100".
      return type.ToString() + "_" + addr.ToString();
    }

    /// <summary>
    /// is counter
    /// </summary>
    public int CounterMode
    {
      get
      {
        return counter_mode;
      }
    }
  };

  /// <summary>
  /// Command descriptor
  /// </summary>
  public class CommandDescriptor
  {
    string name;
    ushort code;
    string[] pars_text;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="name">Description</param>
    /// <param name="code">Numeric code</param>
    /// <param name="textp1">Parameter 1 name</param>
    /// <param name="textp2">Parameter 2 name</param>
    /// <param name="textp3">Parameter 3 name</param>
    /// <param name="textp4">Parameter 4 name</param>
    /// <param name="textp5">Parameter 5 name</param>
    public CommandDescriptor(string name, int code, string textp1, string textp2, string textp3, string textp4, string textp5)
    {
      this.name = name;
      this.code = (ushort)code;
      // Always five entries, each passed through the language manager once here; the title, by
      // contrast, is translated on each read.
      this.pars_text = new string[5];
      this.pars_text[0] = LanguageManager.GetAny(textp1);
      this.pars_text[1] = LanguageManager.GetAny(textp2);
      this.pars_text[2] = LanguageManager.GetAny(textp3);
      this.pars_text[3] = LanguageManager.GetAny(textp4);
      this.pars_text[4] = LanguageManager.GetAny(textp5);
    }
    /// <summary>
    /// Numeric value of the command
    /// </summary>
    public ushort Code
    {
      get
      {
        return code;
      }
    }
    /// <summary>
    /// Command name
    /// </summary>
    public string Title
    {
      get
      {
        return LanguageManager.GetAny(name);
      }
    }
    /// <summary>
    /// Array of parameter names
    /// </summary>
    public string[] Parameters
    {
      get
      {
        // The stored array is returned itself, so callers can change the parameter names held by
        // this descriptor.
        return pars_text;
      }
    }

  };

  /// <summary>
  /// Generic hierarchical tree data structure
  /// </summary>
  /// <typeparam name="T">Content type of the tree</typeparam>
  public class TreeNode<T>
  {
    private readonly System.Collections.Generic.List<TreeNode<T>> _children = new System.Collections.Generic.List<TreeNode<T>>();

    public TreeNode(T value)
    {
      this._value = value;
      this._parent = null;
    }

    /// <summary>
    /// This node's parent (null for root node)
    /// </summary>
    public TreeNode<T> Parent
    {
      get
      {
        return _parent;
      }
      protected set
      {
        _parent = value;
      }
    }

    /// <summary>
    /// The data value stored in this node
    /// </summary>
    public T Value
    {
      get
      {
        return _value;
      }
      set
      {
        _value = value;
      }
    }

    /// <summary>
    /// Read-only collection of child nodes
    /// </summary>
    public System.Collections.ObjectModel.ReadOnlyCollection<TreeNode<T>> Children
    {
      get
      {
        // Otherwise, the list could be modified externally!
        return _children.AsReadOnly();
      }
    }

    /// <summary>
    /// Gets the child at a given index.
    /// </summary>
    /// <param name="i">Index of the child to get</param>
    /// <returns>Referenced child node</returns>
    public TreeNode<T> this[int i]
    {
      get
      {
        return _children[i];
      }
    }

    /// <summary>
    /// Create a new child node and append it to the current node
    /// </summary>
    /// <param name="value">Value to add to the new child node</param>
    /// <returns>The newly-created child node</returns>
    public TreeNode<T> AddChild(T value)
    {
      // Parent is set with a protected setter, so only tree code can attach a node to a parent.
      TreeNode<T> n = new TreeNode<T>(value) { Parent = this };
      _children.Add(n);
      return n;
    }

    /// <summary>
    /// Remove given child
    /// </summary>
    /// <param name="node">Node to remove</param>
    /// <returns>True if the child was found and removed, false otherwise</returns>
    public bool RemoveChild(TreeNode<T> node)
    {
      // The removed node keeps its Parent reference, so its Level and GetFirstLevelNode still
      // follow the old tree.
      return _children.Remove(node);
    }

    /// <summary>
    /// Traveerse the tree with given action
    /// </summary>
    /// <param name="action">Action delegate</param>
    /// <param name="lvl">Level</param>
    public void Traverse(TreeNodeAction<T> action, int lvl)
    {
      // Pre-order: a node is visited before its children, and lvl increases by one per depth,
      // starting from the value the caller passes.
      action(this, lvl);
      foreach (var child in _children)
        child.Traverse(action, lvl + 1);
    }

    /// <summary>
    /// Flatten the tree
    /// </summary>
    /// <returns>Nodes</returns>
    public System.Collections.Generic.IEnumerable<T> Flatten()
    {
      // Union removes duplicates, so equal values stored in several nodes appear only once in the
      // result.
      return new [] { Value }.Union(_children.SelectMany(x => x.Flatten()));
    }

    /// <summary>
    /// Flatten as nodes
    /// </summary>
    /// <returns>Nodes</returns>
    public System.Collections.Generic.IEnumerable<TreeNode<T>> FlattenNodes()
    {
      // Union compares nodes by reference, so every node appears once, in pre-order.
      return new[] { this }.Union(_children.SelectMany(x => x.FlattenNodes()));
    }

    /// <summary>
    /// Level of the node in the tree
    /// </summary>
    public int Level
    {
      get
      {
        // The root has level 0 and each step up through Parent adds one; for example a grandchild
        // of the root has level 2.
        int l = 0;
        for (TreeNode<T> n = this.Parent; n != null; n = n.Parent)
          l++;
        return l;
      }
    }

    /// <summary>
    /// Topmost node of the tree
    /// </summary>
    public TreeNode<T> GetFirstLevelNode()
    {
      TreeNode<T> node = this;
      // A node removed with RemoveChild still reports the root of its former tree, because its
      // Parent is not cleared.
      while (node.Parent != null)
        node = node.Parent;
      return node;
    }

    /// <summary>
    /// Private fields
    /// </summary>
    T _value;
    TreeNode<T> _parent;
  }
}
