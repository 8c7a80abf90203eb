using System.Collections.Generic;

namespace SolneDor.EventInterface
{
	/// <summary>
	/// Abstract base class for all plugins. A plugin is a factory-class to create a <see cref="SeiDevice"></see>
	/// and it describes how all items, states, events and actions are named.
	/// </summary>
	public abstract class SeiPlugin
	{
		/// <summary>
		/// Name of the plugin manufacturer.
		/// </summary>
		public virtual string Manufacturer => "Default Manufactuer";

		/// <summary>
		/// The plugin type.
		/// </summary>
		public virtual string PluginType => "Default PluginType";
		/// <summary>
		/// Version information, e.g. 1.1.1 Beta.
		/// </summary>
		public virtual string Version => "0.1 alpha";

		/// <summary>
		/// Defines the item types with all their state, event and action types which can be used in items returned with SeiDevice.GetItems(). 
		/// </summary>
		public virtual IEnumerable<SeiItemTypeInfo> GetItemTypeInfos()
		{
			// Default plugin declares no item types; all type lists default to empty lists, never
			// null.
			return new List<SeiItemTypeInfo>();
		}
		/// <summary>
		/// Defines the state types which can be reported together with the item type info.
		/// </summary>
		/// <remarks>same semantic as <see cref="GetItemTypeInfos"></see></remarks>
		public virtual IEnumerable<SeiTypeInfo> GetStateTypeInfos()
		{
			return new List<SeiTypeInfo>();
		}
		/// <summary>
		/// Defines state groups which can be reported together with the item type info
		/// </summary>
		/// <remarks>same semantic as <see cref="GetItemTypeInfos"></see></remarks>
		public virtual IEnumerable<SeiStateGroupInfo> GetStateGroupInfos()
		{
			return new List<SeiStateGroupInfo>();
		}
		/// <summary>
		/// Defines the actions which can be sent to an item of this plugin. Actions are executed by <see cref="SeiDevice.ExecuteAction"></see>.
		/// </summary>
		/// <remarks>same semantic as <see cref="GetItemTypeInfos"></see></remarks>
		public virtual IEnumerable<SeiTypeInfo> GetActionTypeInfos()
		{
			return new List<SeiTypeInfo>();
		}
		/// <summary>
		/// Defines the event types which can be received from an item of this plugin.
		/// </summary>
		/// <remarks>same semantic as <see cref="GetItemTypeInfos"></see></remarks>
		public virtual IEnumerable<SeiTypeInfo> GetEventTypeInfos()
		{
			return new List<SeiTypeInfo>();
		}

		/// <summary>
		/// Returns all required parameters this plugin needs to define a device.
		/// </summary>
		/// <returns>A collection of required parameters</returns>
		public virtual IEnumerable<SeiParameter> GetRequiredParameters()
		{
			// An empty list makes SeiDevice.Init pass the required check trivially.
			return new List<SeiParameter>();
		}

		/// <summary>
		/// Returns all optional parameters which can be processed by the plugin.
		/// </summary>
		/// <returns>A collection of optional parameters</returns>
		public virtual IEnumerable<SeiParameter> GetOptionalParameters()
		{
			return new List<SeiParameter>();
		}

		/// <summary>
		/// Creates a <see cref="SeiDevice"></see>. Its parameters are passed in <see cref="SeiDevice.Init"></see>.
		/// </summary>
		/// <returns>A newly created <see cref="SeiDevice"></see></returns>
		public virtual SeiDevice CreateDevice()
		{
			// The base returns null, so callers must check the result or a subclass must override
			// this to obtain a device.
			return null;
		}
	}
}
