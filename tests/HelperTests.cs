/*
 * Exercises the server's helper singletons and static utilities against real files: DES encryption
 * with MD5 hashing, zip packing and unpacking, choosing which Darknet library to copy, and the
 * file header of a TCP file-transfer frame. Each test instance works in its own GUID-named folder
 * under the shared working directory. The constructor creates that folder and Dispose deletes it
 * recursively, so tests running in parallel do not share files.
 */
using Genius;
using Genius.TCP;
using Server;
using Xunit;

namespace Tests
{
    public class HelperTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Setup.WorkingDir, "helpers-" + Guid.NewGuid().ToString("N"));

        public HelperTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        [Fact]
        public void CryptoRoundTripsAndHashes()
        {
            string file = Path.Combine(_dir, "licence.xml");
            File.WriteAllText(file, "<ClassLicence><activ>true</activ></ClassLicence>");
            // The eight-character key is accepted. The longer key makes Encrypt return false, and
            // the checks that follow show the file still holds the ciphertext from the first call.
            Assert.True(ClassCrypto.Instance.Encrypt(file, "8bytekey"));
            Assert.False(ClassCrypto.Instance.Encrypt(file, "a key that DES does not take"));
            Assert.DoesNotContain("ClassLicence", File.ReadAllText(file));
            // DecryptAsSting only returns the plaintext and leaves the file encrypted, so the
            // in-place Decrypt below still has ciphertext to work on. A key that is not accepted
            // gives null.
            Assert.Equal("<ClassLicence><activ>true</activ></ClassLicence>", ClassCrypto.Instance.DecryptAsSting(file, "8bytekey"));
            Assert.Null(ClassCrypto.Instance.DecryptAsSting(file, "a key that DES does not take"));
            // A wrong eight-character key makes the in-place Decrypt report false without spoiling
            // the file, because the correct key then restores the exact original text.
            Assert.False(ClassCrypto.Instance.Decrypt(file, "otherkey"));
            Assert.True(ClassCrypto.Instance.Decrypt(file, "8bytekey"));
            Assert.Equal("<ClassLicence><activ>true</activ></ClassLicence>", File.ReadAllText(file));
            // The expected digest is 32 uppercase hex digits, so the case and format of md5Crypt's
            // output are checked as well as its value.
            Assert.Equal("900150983CD24FB0D6963F7D28E17F72", ClassCrypto.Instance.md5Crypt("abc"));
        }

        [Fact]
        public void ZipCompressesAndExtracts()
        {
            string source = Path.Combine(_dir, "source");
            string target = Path.Combine(_dir, "target");
            string zip = Path.Combine(_dir, "project.zip");
            Directory.CreateDirectory(Path.Combine(source, "scripts"));
            File.WriteAllText(Path.Combine(source, "scripts", "dalberen_main.osf"), "-- script");
            Assert.True(ClassZIP.Instance.CompresFrom(zip, source));
            Assert.True(ClassZIP.Instance.ExtractTo(zip, target));
            Assert.Equal("-- script", File.ReadAllText(Path.Combine(target, "scripts", "dalberen_main.osf")));
            // A second plain ExtractTo into a target that already holds the extracted files
            // reports false. Only ExtractToAndOverwrite with true replaces them.
            Assert.False(ClassZIP.Instance.ExtractTo(zip, target));
            Assert.True(ClassZIP.Instance.ExtractToAndOverwrite(zip, target, true));
            // A missing archive also yields false rather than an exception.
            Assert.False(ClassZIP.Instance.ExtractTo(Path.Combine(_dir, "missing.zip"), target));
        }

        [Fact]
        public void DarknetLibraryOfTheChosenKindIsCopied()
        {
            string source = Path.Combine(_dir, "dll");
            string target = Path.Combine(_dir, "bin");
            Directory.CreateDirectory(source);
            File.WriteAllText(Path.Combine(source, "darknet_cpu.dll"), "cpu");
            File.WriteAllText(Path.Combine(source, "darknet_gpu.dll"), "gpu");
            // The flag picks the file: true copies the GPU library and false the CPU one. Either
            // way it lands in the target as darknet.dll, replacing the earlier copy.
            Assert.True(ClassDLLManager.initDarknetGPUSupport("darknet_cpu.dll", "darknet_gpu.dll", source, target, true));
            Assert.Equal("gpu", File.ReadAllText(Path.Combine(target, "darknet.dll")));
            // A trailing slash on the source folder must give the same result as the bare path.
            Assert.True(ClassDLLManager.initDarknetGPUSupport("darknet_cpu.dll", "darknet_gpu.dll", source + "/", target, false));
            Assert.Equal("cpu", File.ReadAllText(Path.Combine(target, "darknet.dll")));
            // A missing named library or a missing source folder makes the call return false.
            Assert.False(ClassDLLManager.initDarknetGPUSupport("darknet_cpu.dll", "missing.dll", source, target, true));
            Assert.False(ClassDLLManager.initDarknetGPUSupport("darknet_cpu.dll", "darknet_gpu.dll", Path.Combine(_dir, "none"), target, false));
        }

        [Fact]
        public void FileHeaderOfAFileTransferFrameNamesTheFile()
        {
            string file = Path.Combine(_dir, "weights.bin");
            // weights.bin is never written, so the header is built from the path alone.
            // ProcessFileHeader must give back just the file name, without its folder.
            byte[] frame = new ClassTCP_Helper().GetPacketStreamForSend(ClassTCPPacketType.PacketType.FileTransfer, file);
            Assert.Equal("weights.bin", new ClassTCP_Helper().ProcessFileHeader(frame));
            // A buffer of twenty zero bytes is not accepted as a header and gives null.
            Assert.Null(new ClassTCP_Helper().ProcessFileHeader(new byte[20]));
        }
    }
}
