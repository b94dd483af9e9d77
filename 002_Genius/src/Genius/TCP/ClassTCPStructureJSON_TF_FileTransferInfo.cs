/*
 * Reply payload for FileTransferInfo: a text and a success flag.
 */
namespace Genius.TCP
{
    public class ClassTCPStructureJSON_TF_FileTransferInfo
    {
        public string Text;
        public bool TransferSuccessful;
    }
}
