/*
 * Keeps the project tree as an XmlDocument, published through an XmlDataProvider for WPF binding.
 * A document loaded from a file, or else the language template resource, becomes the tree. Below
 * its project node sit Group elements, each holding Module elements. Groups and modules are found
 * by their ID attributes and modules also by Mac. 添加设备 picks a free address, can send a
 * write-address frame through the main window, then files the module under its group. Every add or
 * remove has to be followed by 更新设备数 so the Count attributes stay correct.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Windows;
using System.Windows.Data;
using System.IO;
using GlobalDebug;
using System.Windows.Resources;
using System.Collections.ObjectModel;

namespace TalleLia
{
    public class Class_设备树
    {
        public XmlDataProvider mXmlDataProvider;
        public XmlDocument mXmlDocument ;
        /// <summary>
        /// Set on every load to the document's second top-level node (index 1). Groups are added
        /// here, and its Count holds the total number of modules.
        /// </summary>
        public XmlNode 工程项目节点;

        /// <summary>
        /// Global.Path_工程模板 must already be set, because the constructor loads the template right
        /// away.
        /// </summary>
        public Class_设备树()
        {
            mXmlDataProvider = new XmlDataProvider();
            mXmlDocument = new XmlDocument();
            新的树();
        }
        /// <summary>
        /// Rebinds the provider to the current document and refreshes the project node. It has to
        /// run after every Load.
        /// </summary>
        private void GetXmlDataProvider()
        {
            mXmlDataProvider.Document = mXmlDocument;
            mXmlDataProvider.XPath = "*";
            工程项目节点 = mXmlDocument.ChildNodes[1];
        }
        private void GetXmlDataProvider(String Rightkey)
        {
            mXmlDataProvider.Document = mXmlDocument;
            mXmlDataProvider.XPath = "ParameterExtern";
            工程项目节点 = mXmlDocument.ChildNodes[1];
        }
        public bool 加载XML(String FileName)
        {
            try
            {
                mXmlDocument.Load(FileName);
                GetXmlDataProvider();
                return true;
            }
            catch (Exception)
            {
                // On any load failure the tree falls back to the template, so the object never
                // keeps a half-loaded document.
                新的树();
                return false;
            }
        }
        /// <summary>
        /// Has no try/catch, so a bad stream throws to the caller. 新的树 relies on this.
        /// </summary>
        public bool 加载XML(Stream mStream)
        {
            mXmlDocument.Load(mStream);
            GetXmlDataProvider();
            return true;
        }
        /// <summary>
        /// Reads the template from the application's resources using the relative path for the
        /// current language.
        /// </summary>
        public bool 新的树()
        {
            Uri uri = new Uri(Global.Path_工程模板, UriKind.Relative);
            StreamResourceInfo Resources = Application.GetResourceStream(uri);
            using (Stream mStream = Resources.Stream)
            {
                加载XML(mStream);
            }
            return true;
        }

        /// <summary>
        /// Removes every group and module and sets the project Count to "0" without going through
        /// 更新设备数.
        /// </summary>
        public bool 清除所有设备()
        {
            工程项目节点.InnerXml = "";
            工程项目节点.Attributes.GetNamedItem("Count").Value = "0";
            return true;
        }
        /// <summary>
        /// The group ID must match exactly. Module IDs are upper-cased before comparing, so strAddr
        /// has to be uppercase already to match.
        /// </summary>
        public XmlNode 搜索设备(String strGroup, String strAddr)
        {
            XmlNodeList _node_Group_List = mXmlDocument.GetElementsByTagName("Group");
            for (int i = 0; i < _node_Group_List.Count; i++)
            {
                if (_node_Group_List[i].Attributes.GetNamedItem("ID").Value.Equals(strGroup))
                {
                    XmlNodeList _node_Module_List = _node_Group_List[i].ChildNodes;
                    for (int j = 0; j < _node_Module_List.Count; j++)
                    {
                        // Every child of the group needs an ID attribute, or this throws.
                        if (_node_Module_List[j].Attributes.GetNamedItem("ID").Value.ToUpper().Equals(strAddr))
                        {
                            return _node_Module_List[j];
                        }
                    }
                }

            }

            return null;
        }

        /// <summary>
        /// Searches every Module in the document and returns the first one whose Mac matches
        /// exactly. It returns null if none match.
        /// </summary>
        public XmlNode 搜索设备(String strMac)
        {
            XmlNodeList _node_Module_List = mXmlDocument.GetElementsByTagName("Module");
            for (int i = 0; i < _node_Module_List.Count; i++)
            {
                if (_node_Module_List[i].Attributes.GetNamedItem("Mac").Value.Equals(strMac))
                {
                    return _node_Module_List[i];
                }

            }
            return null;
        }
        /// <summary>
        /// Returns the existing group or creates and attaches a new one. A new group starts with
        /// Count "0" and the project Count is left unchanged.
        /// </summary>
        public XmlNode 搜索组节点(String strGroup)
        {
            XmlNodeList _node_Group_List = mXmlDocument.GetElementsByTagName("Group");
            XmlElement mXmlElement_新建组;
            for (int i = 0; i < _node_Group_List.Count; i++)
            {
                if (_node_Group_List[i].Attributes.GetNamedItem("ID").Value.Equals(strGroup))
                {
                    return _node_Group_List[i];
                }
            }
            mXmlElement_新建组 = Class_设备节点.组节点(工程项目节点, strGroup);
            工程项目节点.AppendChild(mXmlElement_新建组);
            return mXmlElement_新建组;
        }
        /// <summary>
        /// 返回节点下挂的设备
        /// </summary>
        /// <param name="mXmlNode"></param>
        /// <param name="mClass_设备列表"></param>
        public void 返回设备(XmlNode mXmlNode, ObservableCollection<GlobalDebug.Class_设备> mClass_设备列表)
        {
            XmlNodeList _Node_Module_List;
            // A project node yields every module in the document and a group node yields its
            // direct children. Any other type adds nothing. The list is appended to, not cleared.
            if (mXmlNode.Attributes.GetNamedItem("Type").Value.Equals("Project"))
            {
                _Node_Module_List = mXmlDocument.GetElementsByTagName("Module");
                foreach (var item in _Node_Module_List)
                {
                    mClass_设备列表.Add(Class_设备节点.得到设备((XmlNode)item));
                }
            }
            else if (mXmlNode.Attributes.GetNamedItem("Type").Value.Equals("Group"))
            {
                _Node_Module_List = mXmlNode.ChildNodes;
                foreach (var item in _Node_Module_List)
                {
                    mClass_设备列表.Add(Class_设备节点.得到设备((XmlNode)item));
                }
            }
        }
        /// <summary>
        /// This is an exact, case-sensitive comparison of group IDs.
        /// </summary>
        public bool 搜索组节点是否存在(String strGroup)
        {
            XmlNodeList _node_Group_List = mXmlDocument.GetElementsByTagName("Group");
            for (int i = 0; i < _node_Group_List.Count; i++)
            {
                if (_node_Group_List[i].Attributes.GetNamedItem("ID").Value.Equals(strGroup)) return true;

            }
            return false;
        }
        public bool 新建组(String strGroup)
        {


            if (!搜索组节点是否存在(strGroup))
            {
                XmlElement mXmlElement_新建组;
                mXmlElement_新建组 = Class_设备节点.组节点(工程项目节点, strGroup);
                工程项目节点.AppendChild(mXmlElement_新建组);
                return true;
            }
            else
            {
                // Duplicates are reported to the user from here with a localized message box, not
                // to the caller.
                MessageBox.Show(Application.Current.FindResource("组地址已存在").ToString(), Application.Current.FindResource("错误").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

        }
        /// <summary>
        /// 搜索一个节点下是否存在某节点
        /// </summary>
        /// <param name="mXmlNodeGroup"></param>
        /// <param name="mXmlNode"></param>
        /// <returns></returns>
        public bool 搜索组节点下子节点是否存在(XmlNode mXmlNodeGroup, XmlNode mXmlNode)
        {
            XmlNodeList _node_Module_List = mXmlNodeGroup.ChildNodes;
            for (int i = 0; i < _node_Module_List.Count; i++)
            {
                // This overload compares the two IDs exactly. The string overload below ignores
                // case.
                if (_node_Module_List[i].Attributes.GetNamedItem("ID").Value.Equals(mXmlNode.Attributes.GetNamedItem("ID").Value))
                {
                    return true;
                }

            }
            return false;
        }
        /// <summary>
        /// 搜索一个节点下是否存在某地址
        /// </summary>
        /// <param name="mXmlNodeGroup"></param>
        /// <param name="strid"></param>
        /// <returns></returns>
        public bool 搜索组节点下子节点是否存在(XmlNode mXmlNodeGroup, String strid)
        {
            XmlNodeList _node_Module_List = mXmlNodeGroup.ChildNodes;
            foreach (var item in _node_Module_List)
            {
                XmlElement mXmlElement = (XmlElement)item;
                // Both sides are upper-cased, so "1a" matches "1A".
                if (strid.ToUpper().Equals(mXmlElement.Attributes.GetNamedItem("ID").Value.ToUpper()))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 得到节点下的子节点
        /// </summary>
        /// <param name="mXmlNode"></param>
        /// <returns></returns>
        public  List<XmlNode> 得到组下子节点(XmlNode mXmlNode)
        {
            XmlNodeList _Node_Module_List = mXmlNode.ChildNodes;
            // An empty node gives null rather than an empty list, so callers have to check for
            // null.
            if (_Node_Module_List.Count == 0)
            {
                return null;
            }
            else
            {
                List<XmlNode> _list_XmlNode = new List<XmlNode>();
                foreach (var item in _Node_Module_List)
                {
                    _list_XmlNode.Add((XmlNode)item);
                }
                return _list_XmlNode;
            }
        }
        /// <summary>
        /// 搜索设备
        /// </summary>
        /// <param name="地址"></param>
        /// <returns></returns>
        public XmlNode 搜索设备(UInt16 地址)
        {

            String _str地址 = Class_常用.得到_十六进制字符串(地址);
            // The hex text from the helper is split: the part after the first two characters is
            // used as the group ID and the first two characters as the module ID.
            return 搜索设备(_str地址.Substring(2).Trim(), _str地址.Substring(0, 2));
           

        }
        /// <summary>
        /// 设备总数
        /// </summary>
        /// <returns></returns>
        public int 设备总数()
        {
            // Counts Module elements anywhere in the document, not only under the project node.
            return mXmlDocument.GetElementsByTagName("Module").Count;
        }
        /// <summary>
        /// 更新设备数
        /// </summary>
        /// <param name="mXmlNode"></param>
        public void 更新设备数(XmlNode mXmlNode)
        {
            // Sets the group Count to its child count and the project Count to the total number of
            // modules.
            mXmlNode.Attributes.GetNamedItem("Count").Value = (mXmlNode.ChildNodes.Count).ToString();
            工程项目节点.Attributes.GetNamedItem("Count").Value = 设备总数().ToString();
        }
        /// <summary>
        /// 更新名称
        /// </summary>
        /// <param name="mXmlNode"></param>
        /// <param name="name"></param>
        public void 更新名称(XmlNode mXmlNode, String name)
        {
            mXmlNode.Attributes.GetNamedItem("Name").Value = name;
            // Also refreshes the project Count.
            工程项目节点.Attributes.GetNamedItem("Count").Value = 设备总数().ToString();
        }
        /// <summary>
        /// 更新设备地址
        /// </summary>
        /// <param name="mXmlNode"></param>
        /// <param name="id"></param>
        public void 更新设备地址(XmlNode mXmlNode, String id)
        {
            // The ID is stored in uppercase to match the upper-cased comparison in 搜索设备.
            mXmlNode.Attributes.GetNamedItem("ID").Value = id.ToUpper();
            工程项目节点.Attributes.GetNamedItem("Count").Value = 设备总数().ToString();
        }
        /// <summary>
        /// 得到工程名字
        /// </summary>
        /// <returns></returns>
        public String 得到工程名字()
        {
            try
            {
                return 工程项目节点.Attributes.GetNamedItem("Name").Value;
            }
            catch (Exception)
            {
                // A project node without Name falls back to a localized resource text.
                return Application.Current.FindResource("所有设备(全控)").ToString();
            }
        }
        /// <summary>
        /// 添加一个设备
        /// </summary>
        /// <param name="mClass_设备"></param>
        /// <param name="允许应答"></param>
        /// <returns></returns>
        public bool 添加设备(GlobalDebug.Class_设备 mClass_设备,bool 允许应答)
        {
            try
            {
                GlobalDebug.Class_设备 _设备;
                // A device whose Mac is already in the tree is not added again. At most, its
                // address is rewritten.
                XmlNode _XmlNode_old = 搜索设备(mClass_设备.strMac);
                if (_XmlNode_old != null)
                {
                    //Mac地址已存在
                    _设备 = Class_设备节点.得到设备(_XmlNode_old);
                    // The same address is already recorded, so there is nothing to do.
                    if (_设备.地址 == mClass_设备.地址)
                    {
                        return true;
                    }
                    // The device is told to take the address already stored for its Mac. The tree
                    // itself is not changed.
                    if (允许应答)
                    {
                        GlobalDebug.Class_IX报文 _IX报文;
                        _IX报文 = GlobalDebug.Class_IX485协议.写地址(mClass_设备, _设备.地址H, _设备.地址L);
                        Global.mWindow_Main.发送报文到串口(_IX报文);
                        return true;
                    }
                }
                else
                {
                    // Searches for a free address starting from the requested one. A high byte of
                    // 0x00 or 0xFF is skipped, and a low byte of 0x00 or 0xFF becomes 0xFE.
                    UInt16 _int地址 = mClass_设备.地址;
                    while (true)
                    {
                        //00 和 FF 不能作为地址
                        while ((_int地址 & 0xff00) == 0x0 || (_int地址 & 0xff00) == 0xff00)
                        {
                            // Adding to a UInt16 wraps unchecked, so 0xFF12 becomes 0x0012 and
                            // then moves on to 0x0112.
                            _int地址 += 0x100;
                        }
                        if ((_int地址 & 0x00ff) == 0x0 || (_int地址 & 0x00ff) == 0x00ff)
                        {
                            // Example: 0x0000 first becomes 0x0100 in the loop above, then 0x01FE
                            // here.
                            _int地址 = (ushort)(0xfe + (_int地址 & 0xff00));
                        }
                        _XmlNode_old = 搜索设备(_int地址);
                        if (_XmlNode_old == null)
                        {
                            break;
                        }
                        // If the address is taken, the next high byte is tried and the low byte is
                        // kept.
                        _int地址 += 0x100;
                    }
                    // A frame is sent, and the device's address updated, only when the free
                    // address differs and replies are allowed.
                    if (!(_int地址 == mClass_设备.地址) & 允许应答)
                    {
                        byte _Byte_L地址 = (byte)(_int地址 % 256);
                        byte _Byte_H地址 = (byte)(_int地址 / 256);

                        GlobalDebug.Class_IX报文 _IX报文;
                        _IX报文 = GlobalDebug.Class_IX485协议.写地址(mClass_设备, _Byte_L地址, _Byte_H地址);
                        Global.mWindow_Main.发送报文到串口(_IX报文);
                        mClass_设备.地址 = _int地址; 
                    }
                    // The group is keyed by the device's high-address text and is created if it is
                    // missing.
                    XmlNode _XmlNode_新的组 = 搜索组节点(mClass_设备.str地址H);
                    _XmlNode_新的组.AppendChild(Class_设备节点.设备节点(工程项目节点, mClass_设备));
                    更新设备数(_XmlNode_新的组);
                }
               
                return true;
                    

            }
            catch (Exception)
            {
                
                // Any exception along the way, including from sending the frame, is reported only
                // as false.
                return false;
            }
        }
        /// <summary>
        /// 移除一个设备
        /// </summary>
        /// <param name="mClass_设备"></param>
        /// <returns></returns>
        public bool 移除设备(GlobalDebug.Class_设备 mClass_设备)
        {
            // Looks the module up by address, not by Mac.
            XmlNode _XmlNode = 搜索设备(mClass_设备.地址);
            if (_XmlNode != null)
            {

                XmlNode _XmlNode_组 = _XmlNode.ParentNode;
                // Counts are refreshed on the former parent group, which stays in the tree even
                // when it becomes empty.
                _XmlNode_组.RemoveChild(_XmlNode);
                更新设备数(_XmlNode_组);
                return true;
            }
            else return false;

            
        }
    }
}
