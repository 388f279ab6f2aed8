using System;
using System.Collections;
using System.Collections.Generic;

namespace BraveRia
{
    /// <summary>
    /// A node of the profile tree: a tag, persisted attributes and children in order
    /// </summary>
    public abstract class Base : IEnumerable<Base>
    {
        private static Dictionary<string, CreateHandler> s_handlers = new Dictionary<string, CreateHandler>();

        private Base m_parent;
        private List<Base> m_children = new List<Base>();
        private bool m_save = true;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parent">parent of the node, or null for a root</param>
        protected Base(Base parent)
        {
            Parent = parent;
        }

        /// <summary>
        /// Get the tag of this node
        /// </summary>
        public abstract string Tag
        {
            get;
        }

        /// <summary>
        /// Get/set whether the node, and with it its children, is written when saving
        /// </summary>
        public virtual bool Save
        {
            get
            {
                return m_save;
            }
            set
            {
                m_save = value;
            }
        }

        /// <summary>
        /// Get/set the parent; setting it moves the node to the end of the new parent's children
        /// </summary>
        public Base Parent
        {
            get
            {
                return m_parent;
            }
            set
            {
                if (null != m_parent)
                {
                    m_parent.m_children.Remove(this);
                }
                m_parent = value;
                if (null != m_parent)
                {
                    m_parent.m_children.Add(this);
                }
            }
        }

        /// <summary>
        /// Number of children
        /// </summary>
        public int NChildren
        {
            get
            {
                return m_children.Count;
            }
        }

        /// <summary>
        /// Test whether the node has children
        /// </summary>
        public bool HasChildren
        {
            get
            {
                return 0 != m_children.Count;
            }
        }

        /// <summary>
        /// Get a child by its position
        /// </summary>
        public Base GetChild(int index)
        {
            return m_children[index];
        }

        /// <summary>
        /// Find a direct child by tag
        /// </summary>
        /// <returns>the first child with this tag, or null</returns>
        public Base FindChild(string tag)
        {
            return m_children.Find(delegate(Base b) { return b.Tag == tag; });
        }

        /// <summary>
        /// Find a descendant by tag, depth first
        /// </summary>
        /// <returns>the first node below this one with this tag, or null</returns>
        public Base FindChildRecursive(string tag)
        {
            foreach (Base child in m_children)
            {
                Base found = (child.Tag == tag) ? child : child.FindChildRecursive(tag);
                if (null != found)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// Insert this node just before a sibling, under the sibling's parent
        /// </summary>
        public void InsertBefore(Base sibling)
        {
            Parent = null;
            m_parent = sibling.m_parent;
            m_parent.m_children.Insert(m_parent.m_children.IndexOf(sibling), this);
        }

        /// <summary>
        /// Sort the children
        /// </summary>
        public void SortChildren(Comparison<Base> comparison)
        {
            m_children.Sort(comparison);
        }

        /// <summary>
        /// Run an action on each child
        /// </summary>
        public void ForEach(Action<Base> action)
        {
            new List<Base>(m_children).ForEach(action);
        }

        /// <summary>
        /// Set the Save flag on this node and its ancestors
        /// </summary>
        /// <returns>the flag as set</returns>
        public bool UpSaveFlag(bool save)
        {
            for (Base node = this; null != node; node = node.m_parent)
            {
                node.Save = save;
            }
            return save;
        }

        /// <summary>
        /// Set the Save flag on this node and all its descendants
        /// </summary>
        public void DownSaveFlag(bool save)
        {
            Save = save;
            foreach (Base child in m_children)
            {
                child.DownSaveFlag(save);
            }
        }

        /// <summary>
        /// Deep copy of this node and its children, added to a new parent
        /// </summary>
        public Base Clone(Base newParent)
        {
            Base clone = (Base)MemberwiseClone();
            clone.m_parent = null;
            clone.m_children = new List<Base>();
            clone.ClearCopiedState();
            // Attributes go through a copy of the map, so the clone shares no attribute state.
            clone.SetAttributes(GetAttributes(PersistAttributes.Flag.WriteDefaults, false), null);
            clone.Parent = newParent;
            foreach (Base child in m_children)
            {
                child.Clone(clone);
            }
            return clone;
        }

        /// <summary>
        /// Called on a new clone: a node whose fields hold state that is not its attributes, such
        /// as lists of other nodes, gives the clone its own empty state here
        /// </summary>
        protected virtual void ClearCopiedState()
        {
        }

        /// <summary>
        /// Deep copy marked to be saved
        /// </summary>
        public Base CloneEnsureSave(Base newParent)
        {
            Base clone = Clone(newParent);
            clone.DownSaveFlag(true);
            return clone;
        }

        /// <summary>
        /// Deep copy marked not to be saved
        /// </summary>
        public Base CloneNoSave(Base newParent)
        {
            Base clone = Clone(newParent);
            clone.DownSaveFlag(false);
            return clone;
        }

        /// <summary>
        /// Get the attributes of this node
        /// </summary>
        /// <param name="flag">writing mode</param>
        /// <param name="throwExceptions">throw exceptions if true</param>
        public IAttributesMap GetAttributes(PersistAttributes.Flag flag, bool throwExceptions)
        {
            PersistAttributes stream = new PersistAttributes(flag, throwExceptions);
            Persist(stream, null);
            return stream.Attributes;
        }

        /// <summary>
        /// Read the attributes of this node
        /// </summary>
        /// <param name="attributes">attributes to read</param>
        /// <param name="msgSink">sink for invalid values, or null</param>
        public void SetAttributes(IAttributesMap attributes, IMsgSink msgSink)
        {
            PersistAttributes stream = new PersistAttributes(attributes, false);
            stream.MsgSink = msgSink;
            Persist(stream, msgSink);
        }

        /// <summary>
        /// Persist the attributes of this node; a node with attributes overrides it
        /// </summary>
        protected virtual void Persist(IPersistAttributes stream, IMsgSink msgSink)
        {
        }

        /// <summary>
        /// Register the constructor of the node type for a tag
        /// </summary>
        public static void Register(string tag, CreateHandler handler)
        {
            s_handlers[tag] = handler;
        }

        /// <summary>
        /// Test whether a tag has a registered node type
        /// </summary>
        public static bool IsKnown(string tag)
        {
            return s_handlers.ContainsKey(tag);
        }

        /// <summary>
        /// Construct the node registered for a tag
        /// </summary>
        public static Base Create(string tag, Base parent)
        {
            return s_handlers[tag](parent);
        }

        /// <summary>
        /// Enumerate a copy of the children, so the loop may re-parent them
        /// </summary>
        public IEnumerator<Base> GetEnumerator()
        {
            return new List<Base>(m_children).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// The tag names the node
        /// </summary>
        public override string ToString()
        {
            return Tag;
        }
    }

    /// <summary>
    /// Walk a tree, calling a procedure on each node before its children
    /// </summary>
    public class EnumNodes
    {
        /// <summary>
        /// Enumerate root and its descendants
        /// </summary>
        /// <returns>false if the procedure quit early</returns>
        public bool Enum(Base root, EnumNodesProc proc)
        {
            if (EnumNodesState.QuitEarly == proc(root))
            {
                return false;
            }
            foreach (Base child in root)
            {
                if (!Enum(child, proc))
                {
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Thrown when a node holds an invalid value
    /// </summary>
    public class InvalidNodeException : Exception
    {
    }
}
