/*
 * One device parameter as name, value and type, all strings.
 */
namespace Genius.TCP
{
    public class ClassTCPStructureJSON_TF_DevicesParameter
    {
        public string ParaName;
        public string ParaValue;
        public string ParaType;
    }
}
