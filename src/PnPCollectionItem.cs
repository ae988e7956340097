/*
 * Base for items held in the named collection. The Name serves as the collection's lookup key, and
 * Owner is set by the collection on Add and cleared on Remove. Owner is left out of XML
 * serialization, so a deserialized item starts without an owner.
 */
using System;
using System.Xml.Serialization;

namespace Autodesk.ProcessPower.Common
{
    public interface IPnPCollectionItem
    {
        // Derived classes must have a Name member.
        string Name { get; }
        object Owner { get; set; }
    }

    [Serializable]
    public abstract class PnPCollectionItem : IPnPCollectionItem
    {
        private string m_name;
        private object m_owner;

        public PnPCollectionItem()
        {
            m_owner = null;
            // Defaults to an empty name, so only one unnamed item fits in a single collection.
            m_name = String.Empty;
        }

        public PnPCollectionItem(string name)
        {
            m_owner = null;
            m_name = name;
        }

        public virtual string Name
        {
            get { return m_name; }
            // The collection indexes items by name at Add time.
            set { m_name = value; }
        }

        [XmlIgnore()]
        public object Owner
        {
            get { return m_owner; }
            set { m_owner = value; }
        }
    }
}
