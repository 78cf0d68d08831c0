/*
 * Registers settings controls (WorkingArea instances) for merge node types, found by scanning this
 * assembly for NodeTypeDescriptorAttribute during type initialisation. On first use LoadControls
 * creates one instance per control class and files it in the default or top-level table under the
 * attribute's node type. GetControl looks controls up by a node's exact runtime type, the icon
 * list is built lazily from every registered control's icons, and GetNodeIconIndex maps a node to
 * a position in that list. NodeIcons must be read before GetNodeIconIndex returns anything but -1.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using GarbeNo.PDFMergician.Core;

namespace GarbeNo.PDFMergician.Controls
{
	/// <summary>
	/// Provides icons and controls for nodes
	/// </summary>
    public class NodeTypeDescriptors
    {
        public static void PreloadControls()
        {
            LoadControls();
        }

        public static void ShutdownControls()
        {
            // Values holds one entry per registration, so a control instance filed under several
            // node types or in both tables receives Shutdown once per entry.
            ShutdownControls(GetControls(NodeControlType.Default).Values);
            ShutdownControls(GetControls(NodeControlType.TopLevel).Values);
        }

        private static void ShutdownControls(ICollection controls)
        {
            foreach(WorkingArea control in controls)
            {
                control.Shutdown();
            }
        }

        public static WorkingArea GetControl(NodeControlType controlType, MergeNode node)
        {
            if(node == null)
            {
                return null;
            }
            LoadControls();
            Type nodeType = node.GetType();

            // Lookup is by exact runtime type, so a subclass of a registered node type finds no
            // control unless it is registered itself.
            WorkingArea control = GetControls(controlType)[nodeType] as WorkingArea;

            // If not found in the special case, try the default
            if(control == null && controlType == NodeControlType.TopLevel)
            {
                control = GetControls(NodeControlType.Default)[nodeType] as WorkingArea;
            }

            return control;
        }

        private static void LoadControls()
        {
            if(!loaded)
            {
                Hashtable instances = new Hashtable();

                foreach(TypeInfo typeInfo in descriptors)
                {
                    try
                    {
                        // instances caches one object per control class, so a class carrying
                        // several attributes is constructed once and shared across all its node
                        // types.
                        object instance = instances[typeInfo.controlType];
                        
                        if(instance == null)
                        {
                            // A public parameterless constructor is required; without one
                            // GetConstructor returns null and the call throws, which the catch
                            // below traces and skips.
                            instance = typeInfo.controlType.GetConstructor(Type.EmptyTypes).Invoke(null);
                            instances.Add(typeInfo.controlType, instance);
                        }
                        
                        WorkingArea control = (WorkingArea)instance;
                        // Hashtable.Add throws on a node type already in the same table, so the
                        // first registration stays and the later one is only traced.
                        GetControls(typeInfo.attribute.ControlType).Add(typeInfo.attribute.NodeType, control);
                    }
                    catch(Exception ex)
                    {
                        // Exceptions thrown inside a constructor arrive wrapped by reflection, so
                        // the inner exception is traced to show the real cause.
                        if(ex.InnerException != null)
                        {
                            ex = ex.InnerException;
                        }
                        System.Diagnostics.Trace.WriteLine(ex.ToString());
                    }
                }
                // Set even when some descriptors failed, so failed registrations are not retried.
                loaded = true;
            }
        }

        private static Hashtable GetControls(NodeControlType nodeControlType)
        {
            switch(nodeControlType)
            {
                case NodeControlType.Default:
                    return defaultControls;
                case NodeControlType.TopLevel:
                    return topLevelControls;
                default:
                    throw new ArgumentException("Unknown control type");
            }
        }

        public static Type[] SupportedNodeTypes
        {
            get
            {
                // Node types are collected once each, in the order their attributes were read.
                ArrayList types = new ArrayList();

                foreach(TypeInfo typeInfo in descriptors)
                {
                    if(!types.Contains(typeInfo.attribute.NodeType))
                    {
                        types.Add(typeInfo.attribute.NodeType);
                    }
                }
                return (Type[])types.ToArray(typeof(Type));
            }
        }

        /// <summary>
        /// Gets an image list with icons for the different node types
        /// </summary>
        public static ImageList NodeIcons
        {
            get
            {
                if(icons == null)
                {
                    ImageList list = new ImageList();
                    list.TransparentColor = Color.Fuchsia;
                    list.ImageSize = new System.Drawing.Size(24,24);
                    list.ColorDepth = ColorDepth.Depth32Bit;

                    LoadControls();
                    Hashtable iconIndexes = new Hashtable();
                    LoadIcons(GetControls(NodeControlType.Default).Values, list, iconIndexes);
                    LoadIcons(GetControls(NodeControlType.TopLevel).Values, list, iconIndexes);
                    
                    NodeTypeDescriptors.iconIndexes = iconIndexes;
                    icons = list;
                }
                return icons;
            }
        }

        private static void LoadIcons(ICollection controls, ImageList list, Hashtable indexes)
        {
            foreach(WorkingArea control in controls)
            {
                Image[] images = control.Icons;
                foreach(Image image in images)
                {
                    if(image != null && !indexes.ContainsKey(image))
                    {
                        // The index is the count before adding: the third distinct image gets
                        // index 2. Images are keyed by reference, so one Image object returned by
                        // several controls is stored once.
                        int imageIndex = list.Images.Count;
                        list.Images.Add(image);
                        indexes.Add(image, imageIndex);
                    }
                }
            }
        }

        public static int GetNodeIconIndex(MergeNode node)
        {
            // Returns -1 when the icon list has not been built, no default control exists, the
            // control gives no icon, or the icon is not among those collected.
            if(iconIndexes != null && node != null)
            {
                WorkingArea control =
                GetControl(NodeControlType.Default, node);
    
                if(control != null)
                {
                    Image icon = control.GetIconForNode(node);
                    object index = icon == null ? null : iconIndexes[icon];
                    if(index != null)
                    {
                        return (int)index;
                    }
                }
            }
            return -1;
        }

        public static string GetNodeIconDescription(MergeNode node)
        {
            if(node != null)
            {
                WorkingArea control =
                    GetControl(NodeControlType.Default, node);
    
                if(control != null)
                {
                    return control.GetDescriptionForNode(node);
                }
            }
            return null;
        }

        private static IList ReadDescriptors()
        {
            IList result = new ArrayList();
            Assembly assembly = typeof(NodeTypeDescriptors).Assembly;
            
            foreach(Type type in assembly.GetTypes())
            {
                // With inherit false only attributes declared on the type itself count; a type may
                // carry several, each giving its own TypeInfo.
                object[] attributes = type.GetCustomAttributes(typeof(NodeTypeDescriptorAttribute), false);

                foreach(NodeTypeDescriptorAttribute attribute in attributes)
                {
                    result.Add(new TypeInfo(type, attribute));
                }
            }
            return result;
        }

        private class TypeInfo
        {
            public readonly Type controlType;
            public readonly NodeTypeDescriptorAttribute attribute;
            public TypeInfo(Type controlType, NodeTypeDescriptorAttribute attribute)
            {
                this.controlType = controlType;
                this.attribute = attribute;
            }
        }

		/// <summary>
		/// Filled during type initialisation, before any other static member is used.
		/// </summary>
		private static readonly IList descriptors = ReadDescriptors();

		private static readonly Hashtable defaultControls = new Hashtable();
		private static readonly Hashtable topLevelControls = new Hashtable();

        private static ImageList icons = null;

		private static Hashtable iconIndexes = null;

		private static bool loaded = false;

	}
}
