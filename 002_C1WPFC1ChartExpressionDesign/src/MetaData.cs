/*
 * Registers design-time metadata for the C1Chart control, then lets an embedded designer assembly
 * register its own metadata. Register builds an attribute table that hides the chart's View
 * property and Content, and adds it to the metadata store. It then tries up to three embedded
 * resources in turn, stopping at the first that TryToRegister loads. TryToRegister reads a
 * resource into memory, loads it as an assembly and runs the Register method of its MetaData1
 * type.
 */
using System;
using System.Windows;
using Microsoft.Windows.Design.Metadata;
using System.IO;
using System.Reflection;
using System.ComponentModel;
using System.Windows.Controls;


namespace C1.WPF.C1Chart.Expression.Design
{
    public class MetaData : IRegisterMetadata
    {

        public void Register()
        {
            AttributeTableBuilder builder = new AttributeTableBuilder();

            // hide View property
            builder.AddCustomAttributes(typeof(C1Chart), C1Chart.ViewProperty, new BrowsableAttribute(false));
            // hide Content of the chart
            builder.AddCustomAttributes(typeof(C1Chart), ContentControl.ContentProperty, new ReadOnlyAttribute(true));
            builder.AddCustomAttributes(typeof(C1Chart), ContentControl.ContentProperty, new BrowsableAttribute(false));
            // Content gets several attributes so it is neither shown in the property grid nor
            // serialized.
            builder.AddCustomAttributes(typeof(C1Chart), ContentControl.ContentProperty, new DefaultValueAttribute("C1Chart"));
            builder.AddCustomAttributes(typeof(C1Chart), ContentControl.ContentProperty, new DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden));
            builder.AddCustomAttributes(typeof(C1Chart), ContentControl.ContentProperty, new System.Xml.Serialization.XmlIgnoreAttribute());

            MetadataStore.AddAttributeTable(builder.CreateTable());

            //try to find our Blend PropertyGrid dlls in the resources
            Assembly assembly = Assembly.GetExecutingAssembly();
            Stream stream = assembly.GetManifestResourceStream("C1.WPF.C1Chart.Expression.Design.Chart.Design.Blend1.dll");
            // Resources are tried in the order Blend1, Blend2, Blend25; a null stream from a
            // missing resource simply yields false.
            if (!TryToRegister(stream))
            {
                stream = assembly.GetManifestResourceStream("C1.WPF.C1Chart.Expression.Design.Chart.Design.Blend2.dll");
                if (!TryToRegister(stream))
                {
                    stream = assembly.GetManifestResourceStream("C1.WPF.C1Chart.Expression.Design.Chart.Design.Blend25.dll");
                    // The last result is ignored; if nothing loads, only the chart attributes
                    // above stay registered.
                    TryToRegister(stream);
                }
            }
        }

        private bool TryToRegister(Stream stream)
        {
            bool loaded = false;

            if (stream != null)
            {
                //read from the resource
                int length = (int)stream.Length;
                byte[] buffer = new byte[length];
                // One read fills a buffer sized to the stream's length.
                stream.Read(buffer, 0, length);
                // Any exception from loading, type lookup, construction or Register is swallowed
                // and the method returns false.
                try
                {
                    //load assembly binary data
                    Assembly assembly = Assembly.Load(buffer);
                    //Blend1 and Blend2 do have the same name
                    Type type = assembly.GetType("C1.WPF.C1Chart.Expression.Design.MetaData1");
                    ConstructorInfo cinfo = type.GetConstructor(Type.EmptyTypes);
                    IRegisterMetadata imeta = cinfo.Invoke(new object[] { }) as IRegisterMetadata;
                    imeta.Register();
                    // Set only after Register returns without throwing.
                    loaded = true;
                }
                catch
                {
                    //unsupported Blend version
                }
            }
            return loaded;
        }

    }

    
}
