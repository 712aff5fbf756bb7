// Stand-in for the agent framework assembly (Torritix.Client.Framework.*): the plug-in
// attributes, the plug-in info and event argument types, and the agent interface.
using System;
using System.Collections.Generic;

namespace Torritix.Client.Framework.Common
{
    /// <summary>
    /// Information a plug-in reports about itself
    /// </summary>
    public class AgentPluginInfo
    {
        public string PluginName { get; set; }
        public Guid PluginGuid { get; set; }
        public string PluginVersion { get; set; }
        public string PluginDescription { get; set; }
        public string PluginApiVersion { get; set; }
        public bool PluginEnabled { get; set; }
    }

    /// <summary>
    /// Arguments of an event raised through the agent
    /// </summary>
    public class EventManagerArgs : EventArgs
    {
    }
}

namespace Torritix.Client.Framework.Common.Annotations
{
    /// <summary>
    /// Marks a class as an agent plug-in
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PluginAttribute : Attribute
    {
        public PluginAttribute(string id, string name)
        {
            Id = id;
            Name = name;
        }

        public string Id { get; }
        public string Name { get; }
        public string Version { get; set; }
    }

    /// <summary>
    /// Describes a plug-in
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DescriptorAttribute : Attribute
    {
        public string Description { get; set; }
    }

    /// <summary>
    /// Names the publisher of a plug-in
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PublisherAttribute : Attribute
    {
        public string Name { get; set; }
        public string Website { get; set; }
        public string Support { get; set; }
    }

    /// <summary>
    /// Names the interface a plug-in publishes to the other plug-ins
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PublishedInterfaceAttribute : Attribute
    {
        public PublishedInterfaceAttribute(Type interfaceType)
        {
            InterfaceType = interfaceType;
        }

        public Type InterfaceType { get; }
    }

    /// <summary>
    /// Names a plug-in that must be loaded before this one
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class PluginRequiresAttribute : Attribute
    {
        public string Id { get; set; }
        public string Version { get; set; }
    }
}

namespace Torritix.Client.Framework.Interfaces
{
    /// <summary>
    /// The agent that hosts the plug-ins
    /// </summary>
    public interface IAgent
    {
        /// <summary>
        /// The agent's internal plug-ins (central data store, scheduler)
        /// </summary>
        IEnumerable<object> InternalPlugins { get; }

        /// <summary>
        /// Registers a handler for the named event
        /// </summary>
        void RegisterForEvent(string eventName, EventHandler<Common.EventManagerArgs> handler);
    }
}
