using System.Collections;
using System.IO;
using System.Text;
using System.Xml;

namespace DraviLor
{
    /// <summary>
    /// 读写 USBVP.xml：每个支持的接收器是一个 VP 元素，内容为 "vid:pid"。
    /// </summary>
    public class XmlRW
    {
        public void CreateUSBVPFile(string path, ArrayList list)
        {
            using (XmlTextWriter writer = new XmlTextWriter(path, Encoding.UTF8))
            {
                writer.Formatting = Formatting.Indented;
                writer.WriteStartDocument();
                writer.WriteStartElement("USBVP");
                foreach (object vp in list)
                {
                    writer.WriteElementString("VP", vp.ToString());
                }
                writer.WriteEndElement();
                writer.WriteEndDocument();
            }
        }

        public ArrayList GetUSBVP(string path)
        {
            ArrayList list = new ArrayList();
            XmlDocument doc = new XmlDocument();
            using (FileStream stream = File.OpenRead(path))
            {
                doc.Load(stream);
            }
            foreach (XmlNode node in doc.SelectNodes("/USBVP/VP"))
            {
                list.Add(node.InnerText);
            }
            return list;
        }
    }
}
