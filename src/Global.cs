/*
 * Holds application-wide static state: the serial port and protocol objects, the current device
 * and node, the main window, the pages and the language-dependent template paths. 使用中文 and 使用英文
 * switch the language. Each one sets the template paths, moves that language's text dictionary to
 * the front and rebuilds every page. One of them has to run before a Class_设备树 is created, because
 * its constructor loads from Path_工程模板.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using TalleLia.Properties;
using GlobalDebug;

using TalleLia;
using System.Windows.Resources;
using System.Windows.Controls;
namespace TalleLia
{
    public class Global
    {
        /// <summary>
        /// Defaults to true.
        /// </summary>
        private static bool _is超级用户=true;
        public static bool is超级用户
        {
            get
            {
                return _is超级用户;
               
                

            }
            set 
            {
                _is超级用户 = value;
            }
        }
        public static bool 是否接收=true;
        
        /// <summary>
        /// Read once from a new Settings instance when the class is first used.
        /// </summary>
        public static bool Is中文 = new Settings().Is中文;
        public static bool 总线质量测试ing=false;
        public static string 视频资源;

        
        public static Class_串口 mClass_串口 = new Class_串口();
        public static Class_IX485协议  mClass_IX485协议 = new Class_IX485协议();

        public static string 输出模式;
        public static string 脉冲时间;
        public static string 稳态输出;
        public static bool isEdit=false;
        public static Class_设备 mClass_当前设备;
        public static Class_设备 mClass_之前设备;
        public static XmlElement mXmlElement_当前节点;
        public static int 当前通道;
        public static Page mPage_当前页;
        public static Window_Free mWindow_Main;

        public static String str_ID;
        public static Page_电机 mPage_电机;
        public static Page_群控 mPage_群控;
        public static Page_工程 mPage_工程;
        public static Page_固件升级 mPage_固件升级;
        public static Page_模块 mPage_模块;
        public static Page_通道 mPage_通道;
        public static Page_属性 mPage_属性;



        public static Class_设备树 mClass_设备树;
        public static Class_设备节点 m选中的设备节点;
        public static string 工程文件路径;
        public static string Path_工程模板;
        public static string Path_属性模板;
        public static string Path_面板模板;
        public static List<System.Windows.ResourceDictionary> dictionaryList;

        public static void 优先使用指定字典(string 字典路径)
        {
            // dictionaryList has to be filled before this runs. The match is on the exact source
            // string, backslashes included.
            var dicrSource = dictionaryList.FirstOrDefault(d => d.Source.OriginalString.Equals(字典路径));
            if (dicrSource != null)
            {
                // Removing the dictionary and adding it again moves it to the end of
                // MergedDictionaries, where its keys take precedence over earlier ones.
                System.Windows.Application.Current.Resources.MergedDictionaries.Remove(dicrSource);
                System.Windows.Application.Current.Resources.MergedDictionaries.Add(dicrSource);
            }
        }
        public static void 使用中文()
        {
            // Paths are relative resource URIs that 新的树 reads.
            Path_工程模板 = "Res_Zh/工程模板.xml";
            Path_属性模板 = "Res_Zh/属性模板.xml";
            Path_面板模板 = "Res_Zh/面板模板.xml";
            视频资源 = @"\Dooya.swf";

            优先使用指定字典(@"Res_Zh\Dictionary_文本.xaml");
            // New page instances replace any earlier ones in these fields once the preferred
            // dictionary has changed.
            mPage_电机 = new Page_电机();
            mPage_群控 = new Page_群控();
            mPage_工程 = new Page_工程();
            mPage_固件升级 = new Page_固件升级();
            mPage_模块 = new Page_模块();
            mPage_通道 = new Page_通道();
            mPage_属性 = new Page_属性();
        }
        public static void 使用英文()
        {

            视频资源 = @"\Herzborg.swf";
            Path_工程模板 = "Res_En/工程模板.xml";
            Path_属性模板 = "Res_En/属性模板.xml";
            Path_面板模板 = "Res_Zh/面板模板.xml";
            优先使用指定字典(@"Res_En\Dictionary_文本.xaml");

            mPage_电机 = new Page_电机();
            mPage_群控 = new Page_群控();
            mPage_工程 = new Page_工程();
            mPage_固件升级 = new Page_固件升级();
            mPage_模块 = new Page_模块();
            mPage_通道 = new Page_通道();
            mPage_属性 = new Page_属性();
        }
    }

}
