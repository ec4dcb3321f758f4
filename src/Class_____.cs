/*
 * Converts between tree XML nodes and device objects. 得到设备 builds a device from a node according
 * to its Type. 设备节点 and 组节点 create new elements in the project's document but leave attaching them
 * to the caller. 得到当前行程校正 reads travel-calibration attributes from a module element. Any attribute
 * it finds missing is written back onto the element with the default value.
 */
using System;
using System.Xml;

namespace TalleLia
{
    public class Class_设备节点
    {
        /// <summary>
        /// 得到节点上的设备
        /// </summary>
        /// <param name="mXmlElement"></param>
        /// <returns></returns>
        public static GlobalDebug.Class_设备 得到设备(XmlNode mXmlElement)
        {
            // ID is read before the switch, so every node passed in needs an ID attribute, Project
            // nodes included.
            String 二级地址 = mXmlElement.Attributes.GetNamedItem("ID").Value;
            byte 二级地址h= Class_常用.得到_Byte(二级地址);
            switch (mXmlElement.Attributes.GetNamedItem("Type").Value)
            {
                case "Project":
                    return new GlobalDebug.Class_设备(0x00, 0x00);
                case "Group":
                    return new GlobalDebug.Class_设备(二级地址h, 0x00);
                case "Module":
                    // A module's first-level address comes from the ID of its parent group.
                    String 一级地址 = mXmlElement.ParentNode.Attributes.GetNamedItem("ID").Value;
                    byte 一级地址h = Class_常用.得到_Byte(一级地址);
                    try
                    {
                        // With no Mac attribute, GetNamedItem returns null and .Value throws. The
                        // catch then builds the device without a Mac.
                        String mac = mXmlElement.Attributes.GetNamedItem("Mac").Value;
                        return new GlobalDebug.Class_设备(一级地址h,二级地址h,mac,mXmlElement);
                    }
                    catch (Exception)
                    {
                        return new GlobalDebug.Class_设备(一级地址h, 二级地址h, mXmlElement);
                    }

                default:
                    // Any unrecognised Type produces a device with address 0x7e/0x7e.
                    return new GlobalDebug.Class_设备(0x7e, 0x7e, mXmlElement);
                    
            }

        }
        public static XmlElement 设备节点(XmlNode mNode_Project,GlobalDebug.Class_设备 mClass_设备)
        {
            // The project node is used only to reach its OwnerDocument, and the new element is not
            // attached here.
            XmlElement ModuleElement = mNode_Project.OwnerDocument.CreateElement("Module");
            ModuleElement.SetAttribute("Name", "卷帘电机");
            ModuleElement.SetAttribute("Type", "Module");
            ModuleElement.SetAttribute("Count", mClass_设备.str通道总数);
            // Only the low address is stored as the ID. The high address is implied by the group
            // the caller puts the element under.
            ModuleElement.SetAttribute("ID", mClass_设备.str地址L);
            ModuleElement.SetAttribute("Mac", mClass_设备.strMac);
            ModuleElement.SetAttribute("IsSelected", "False");

             // Calibration attributes come from a freshly constructed default device, not from
             // mClass_设备.
             GlobalDebug.Class_设备 默认设备 = new GlobalDebug.Class_设备();
            ModuleElement.SetAttribute("K", 默认设备.strK);
            ModuleElement.SetAttribute("D", 默认设备.strD);
            ModuleElement.SetAttribute("L", 默认设备.strL);
            ModuleElement.SetAttribute(Class_常用.上行程, 默认设备.str上行程);
            ModuleElement.SetAttribute(Class_常用.中行程, 默认设备.str中行程);
            ModuleElement.SetAttribute(Class_常用.下行程, 默认设备.str下行程);
            ModuleElement.SetAttribute(Class_常用.上行程霍尔数, 默认设备.str上行程霍尔数);
            ModuleElement.SetAttribute(Class_常用.中行程霍尔数, 默认设备.str中行程霍尔数);
            ModuleElement.SetAttribute(Class_常用.下行程霍尔数, 默认设备.str下行程霍尔数);
            ModuleElement.SetAttribute(Class_常用.修正上行程, 默认设备.str修正上行程);
            ModuleElement.SetAttribute(Class_常用.修正中行程, 默认设备.str修正中行程);
            ModuleElement.SetAttribute(Class_常用.修正下行程, 默认设备.str修正下行程);
            return ModuleElement;
        }
        public static XmlElement 组节点(XmlNode mNode_Project, String StrGroup)
        {
             // Returned unattached. Callers append it to the project node.
             XmlElement GroupElement = mNode_Project.OwnerDocument.CreateElement("Group");
            GroupElement.SetAttribute("Name", "分组");
            GroupElement.SetAttribute("Type", "Group");
            GroupElement.SetAttribute("Count", "0");
            GroupElement.SetAttribute("ID", StrGroup);
            GroupElement.SetAttribute("IsExpanded", "False");
            GroupElement.SetAttribute("IsSelected", "False");
            return GroupElement;
        }
        /// <summary>
        /// 取出当前设备行程校正
        /// </summary>
        /// <param name="mXmlElement"></param>
        /// <returns></returns>
        public static GlobalDebug.Class_行程校正 得到当前行程校正(XmlElement mXmlElement)
        {
            // Checks twelve attributes the same way: K, D and L, then three travel values, three
            // hall counts and three corrections.
            GlobalDebug.Class_行程校正 _Class_行程校正 = new GlobalDebug.Class_行程校正();
            
            if (mXmlElement.Attributes.GetNamedItem("K") != null)
            {
               _Class_行程校正.strK =  mXmlElement.Attributes.GetNamedItem("K").Value;
            }
            else
            {
                // Writing the default back changes the element, so a later save of the document
                // keeps the filled-in values.
                mXmlElement.SetAttribute("K", _Class_行程校正.strK);
            }
            if (mXmlElement.Attributes.GetNamedItem("D") != null)
            {
                _Class_行程校正.strD = mXmlElement.Attributes.GetNamedItem("D").Value;
            }
            else
            {
                mXmlElement.SetAttribute("D", _Class_行程校正.strD);
            }
            if (mXmlElement.Attributes.GetNamedItem("L") != null)
            {
                _Class_行程校正.strL = mXmlElement.Attributes.GetNamedItem("L").Value;
            }
            else
            {
                mXmlElement.SetAttribute("L", _Class_行程校正.strL);
            }

            if (mXmlElement.Attributes.GetNamedItem(Class_常用.上行程) != null)
            {
                _Class_行程校正.str上行程 = mXmlElement.Attributes.GetNamedItem(Class_常用.上行程).Value;
            }
            else
            {
                mXmlElement.SetAttribute(Class_常用.上行程, _Class_行程校正.str上行程);
            }
            if (mXmlElement.Attributes.GetNamedItem(Class_常用.中行程) != null)
            {
                _Class_行程校正.str中行程 = mXmlElement.Attributes.GetNamedItem(Class_常用.中行程).Value;
            }
            else
            {
                mXmlElement.SetAttribute(Class_常用.中行程, _Class_行程校正.str中行程);
            }
            if (mXmlElement.Attributes.GetNamedItem(Class_常用.下行程) != null)
            {
                _Class_行程校正.str下行程 = mXmlElement.Attributes.GetNamedItem(Class_常用.下行程).Value;
            }
            else
            {
                mXmlElement.SetAttribute(Class_常用.下行程, _Class_行程校正.str下行程);
            }


            if (mXmlElement.Attributes.GetNamedItem(Class_常用.上行程霍尔数) != null)
            {
                _Class_行程校正.str上行程霍尔数 = mXmlElement.Attributes.GetNamedItem(Class_常用.上行程霍尔数).Value;
            }
            else
            {
                mXmlElement.SetAttribute(Class_常用.上行程霍尔数, _Class_行程校正.str上行程霍尔数);
            }
            if (mXmlElement.Attributes.GetNamedItem(Class_常用.中行程霍尔数) != null)
            {
                _Class_行程校正.str中行程霍尔数 = mXmlElement.Attributes.GetNamedItem(Class_常用.中行程霍尔数).Value;
            }
            else
            {
                mXmlElement.SetAttribute(Class_常用.中行程霍尔数, _Class_行程校正.str中行程霍尔数);
            }
            if (mXmlElement.Attributes.GetNamedItem(Class_常用.下行程霍尔数) != null)
            {
                _Class_行程校正.str下行程霍尔数 = mXmlElement.Attributes.GetNamedItem(Class_常用.下行程霍尔数).Value;
            }
            else
            {
                mXmlElement.SetAttribute(Class_常用.下行程霍尔数, _Class_行程校正.str下行程霍尔数);
            }


            if (mXmlElement.Attributes.GetNamedItem(Class_常用.修正上行程) != null)
            {
                _Class_行程校正.str修正上行程 = mXmlElement.Attributes.GetNamedItem(Class_常用.修正上行程).Value;
            }
            else
            {
                mXmlElement.SetAttribute(Class_常用.修正上行程,_Class_行程校正.str修正上行程);
            }
            if (mXmlElement.Attributes.GetNamedItem(Class_常用.修正中行程) != null)
            {
                _Class_行程校正.str修正中行程 = mXmlElement.Attributes.GetNamedItem(Class_常用.修正中行程).Value;
            }
            else
            {
                mXmlElement.SetAttribute(Class_常用.修正中行程, _Class_行程校正.str修正中行程);
            }
            if (mXmlElement.Attributes.GetNamedItem(Class_常用.修正下行程) != null)
            {
                _Class_行程校正.str修正下行程 = mXmlElement.Attributes.GetNamedItem(Class_常用.修正下行程).Value;
            }
            else
            {
                mXmlElement.SetAttribute(Class_常用.修正下行程, _Class_行程校正.str修正下行程);
            }

            // Each field holds either the stored attribute or the default of a new Class_行程校正.
            return _Class_行程校正;
        }
    }
}
