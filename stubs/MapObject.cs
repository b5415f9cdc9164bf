// Stand-in for the platform's map object (a plain replacement, not the platform's map): an id, an
// element style, the device type and code, its texts and, unless it is a line, its SchemeDevice.
namespace Dalvelia.Monitor.Frame
{
    public class MapObject
    {
        private int m_objectId;
        private int m_elementStyle;
        private int m_deviceType;
        private int m_deviceCode;
        private string m_name;
        private string m_class;
        private string m_desc;
        private SchemeDevice m_schemeDev = null;

        public MapObject(int objectId, int elementStyle, int deviceType, int deviceCode, string name, string byclass, string desc)
        {
            m_objectId = objectId;
            m_elementStyle = elementStyle;
            m_deviceType = deviceType;
            m_deviceCode = deviceCode;
            m_name = name;
            m_class = byclass;
            m_desc = desc;
            if (elementStyle != (int)GIS.ElementStyle.ST_LINE)
                m_schemeDev = new SchemeDevice(objectId, deviceType, deviceCode, name);
        }
        public int ObjectId
        {
            get { return m_objectId; }
        }
        public int ElementStyle
        {
            get { return m_elementStyle; }
        }
        public object GetAppObject(int appObjID)
        {
            if (appObjID == AppObjID.cAOI_Scheme)
                return m_schemeDev;
            return null;
        }
        public void GetInfo(ref string byclass, ref string byname, ref string bydesc)
        {
            byclass = m_class;
            byname = m_name;
            bydesc = m_desc;
        }
        public int GetDeviceType()
        {
            return m_deviceType;
        }
        public int GetDeviceCode()
        {
            return m_deviceCode;
        }
    }
}
