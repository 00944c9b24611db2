using System;
using System.Configuration;

namespace ZMonitor.Logger
{
	/// <summary>
	/// Custom config section for users decriptors
	/// </summary>
	/// <remarks>
	/// <code>
	/// <UsersSection>
	///   <Users>
	///     <add Name="n1" FirstName="Machinist" LastName="Operator" Description="Shift 1" IsMachinist="1" UID="13" Password="888"/>
	///   </Users>
	/// </UsersSection>
	/// </code>
	/// </remarks>
	internal class UserDescriptorCollection : ConfigurationElementCollection
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public UserDescriptorCollection()
		{
		}

		/// <summary>
		/// Collection type
		/// </summary>
		public override ConfigurationElementCollectionType CollectionType
		{
			get
			{
				// AddRemoveClearMap lets the config file use add, remove and clear entries, so a
				// child config can drop or replace users inherited from a parent file.
				return ConfigurationElementCollectionType.AddRemoveClearMap;
			}
		}

		/// <summary>
		/// Create new element
		/// </summary>
		/// <returns>User descriptor</returns>
		protected override ConfigurationElement CreateNewElement()
		{
			return new UserDescriptorElement();
		}

		/// <summary>
		/// Get element's reference
		/// </summary>
		/// <param name="element">Element</param>
		/// <returns>User descriptor</returns>
		protected override object GetElementKey(ConfigurationElement element)
		{
			// Name is the key, so two add entries with the same Name collide instead of producing
			// two users; removal by name also relies on this key.
			return ((UserDescriptorElement)element).Name;
		}

		/// <summary>
		/// Indexed item
		/// </summary>
		/// <param name="index">Index</param>
		/// <returns>User descriptor</returns>
		public UserDescriptorElement this[int index]
		{
			get
			{
				return (UserDescriptorElement)BaseGet(index);
			}
		}

		/// <summary>
		/// Add new element
		/// </summary>
		/// <param name="user">User descriptor</param>
		public void Add(UserDescriptorElement user)
		{
			this.BaseAdd(user);
		}

		/// <summary>
		/// Remove an element
		/// </summary>
		/// <param name="user">User descriptor</param>
		public void Remove(UserDescriptorElement user)
		{
			// Removal goes through the key, so an element not held by this collection is ignored
			// rather than removing a different user that shares its Name.
			if (BaseIndexOf(user) >= 0)
				BaseRemove(user.Name);
		}

		/// <summary>
		/// Remove element by index
		/// </summary>
		/// <param name="index">Index</param>
		public void RemoveAt(int index)
		{
			// Throws when the index is outside the current count.
			BaseRemoveAt(index);
		}

		/// <summary>
		/// Remove element
		/// </summary>
		/// <param name="name">Name</param>
		public void Remove(string name)
		{
			BaseRemove(name);
		}

		/// <summary>
		/// Clear the list 
		/// </summary>
		public void Clear()
		{
			base.BaseClear();
		}
	};

  /// <summary>
	/// Users config section
	/// </summary>
	internal class UsersSection : ConfigurationSection
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public UsersSection()
		{
		}

		/// <summary>
		/// Users list
		/// </summary>
		[ConfigurationProperty("Users", IsRequired = false, IsDefaultCollection = false)]
		public UserDescriptorCollection Users
		{
			get
			{
				// When the Users element is absent from the file the configuration system still
				// returns an empty collection here, because the property is not required.
				return (UserDescriptorCollection)this["Users"];
			}
		}
	};

	/// <summary>
	/// User descriptor: name, e-mail address and level
	/// </summary>
	internal class UserDescriptorElement : ConfigurationElement
	{
		public UserDescriptorElement()
		{
		}

		public UserDescriptorElement(string name, string email, int level)
		{
			Name = name;
			Email = email;
			Level = level;
		}

		[ConfigurationProperty("Name", IsRequired = true, IsKey = true, DefaultValue = "")]
		public string Name
		{
			get { return (string)base["Name"]; }
			set { base["Name"] = value; }
		}

		[ConfigurationProperty("Email", IsRequired = false, DefaultValue = "")]
		public string Email
		{
			get { return (string)base["Email"]; }
			set { base["Email"] = value; }
		}

		[ConfigurationProperty("Level", IsRequired = false, DefaultValue = 0)]
		public int Level
		{
			get { return (int)base["Level"]; }
			set { base["Level"] = value; }
		}
	};
}
