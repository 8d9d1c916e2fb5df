/*
 * Converts audio files to MP3 by decoding them with BASS and piping the decoded samples through
 * BASSenc into an external LAME process, then wrapping the result in fixed ID3v2.4 and ID3v1 tags.
 * TranscodeFile encodes a whole file, and ExtractSubtrack encodes a time range. Both check the
 * configured paths, take BassNativeLock, initialise BASS and load the plugins. They then encode
 * into a temporary file beside the destination, and CreateFileWithTags copies that file into the
 * real destination and deletes the temporary one. Once initialisation succeeds, the plugins and
 * BASS are freed in a finally block on every path.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using Helium.Abstractions.Interfaces;
using Helium.Api.Models.Interfaces;
using Helium.Api.Models.Interfaces.StreamerConfiguration;
using Un4seen.Bass;
using Un4seen.Bass.AddOn.Enc;

namespace Helium.Api.Logic.Win.Bass;

[ExcludeFromCodeCoverage]
public class BassNetTranscoder : IAudioTranscoder
{
    /// <summary>
    /// Supplies ApplicationBinPath, BassBinariesRootPath and LameExePath; the CliConv constructor
    /// fills it with a TranscoderPaths instance built from its arguments.
    /// </summary>
    private readonly IApiConfiguration _apiConfiguration;
    private readonly IFileSystem _fileSystem;
    private readonly IImLog _logger;
    /// <summary>
    /// Only the CliConv constructor sets this; when it is null, TryLoadPlugin falls back to
    /// BassBinariesRootPath plus "x64".
    /// </summary>
    private readonly string _pluginPath;
    /// <summary>
    /// Number of bytes pulled from the decode stream on each loop pass; each pull pushes that much
    /// decoded audio on to the encoder.
    /// </summary>
    private const int CHUNK_SIZE = 20000;

    /// <summary>
    /// TryLoadPlugin writes each Handle and FreePlugins reads it on every call, so these objects
    /// are reused across calls while the lock is held.
    /// </summary>
    private readonly List<BassPlugin> _bassPlugins =
    [
        new("bassalac.dll"),
        new("bassflac.dll"),
        new("basshls.dll"),
        new("bassopus.dll"),
        new("basswebm.dll"),
        new("basswma.dll"),
        new("basswv.dll"),
        new("bassdsd.dll"),
        new("bass_aac.dll"),
        new("bass_mpc.dll")
    ];

    /// <summary>
    /// Main constructor; _pluginPath stays null on this path.
    /// </summary>
    public BassNetTranscoder(IApiConfiguration apiConfiguration, IFileSystem fileSystem, IImLog logger)
    {
        _apiConfiguration = apiConfiguration;
        _fileSystem = fileSystem;
        _logger = logger;
    }

    /// <summary>
    /// For callers outside the API (CliConv): dllPath is the folder of the engine and its plug-ins, which the
    /// caller has already chosen (e.g. the x64 subfolder), next to the LAME encoder path.
    /// </summary>
    public BassNetTranscoder(string dllPath, string lameExePath, IImLog logger)
        : this(new TranscoderPaths { ApplicationBinPath = dllPath, BassBinariesRootPath = dllPath, LameExePath = lameExePath }, null, logger)
    {
        // One folder serves as both BassBinariesRootPath and ApplicationBinPath, and setting
        // _pluginPath makes plugins load straight from it without the "x64" suffix; IFileSystem is
        // passed as null here.
        _pluginPath = dllPath;
    }

    /// <summary>
    /// Minimal IApiConfiguration that carries only the paths the transcoder reads; all other
    /// members keep their default values.
    /// </summary>
    private sealed class TranscoderPaths : IApiConfiguration
    {
        public bool ExtendedLogging { get; set; }
        public bool DebugMode { get; set; }
        public int HostPort { get; set; }
        public bool HostUseSsl { get; set; }
        public Helium.Api.Models.Types.CertificateSourceType HostCertificateSource { get; set; }
        public string HostCertificatePfxPath { get; set; }
        public string HostCertificatePassword { get; set; }
        public string HostCertificateThumbprint { get; set; }
        public string ApplicationRootPath { get; set; }
        public string ApplicationBinPath { get; set; }
        public string WwwPath { get; set; }
        public string ImageCacheRootPath { get; set; }
        public string BassBinariesRootPath { get; set; }
        public string LameExePath { get; set; }
        public Dictionary<string, string> PathRedirects { get; set; }
    }

    public void TranscodeFile(string sourceFileName, string destinationFileName, int quality)
    {
        // Runs before the lock, so configuration errors are reported without touching BASS.
        CheckDependencies();

        // A missing source fails early with FileNotFoundException instead of a BASS error.
        if (!File.Exists(sourceFileName))
        {
            throw new FileNotFoundException("Unable to read or find file.", sourceFileName);
        }

        lock (BassNativeLock.Instance)
        {
            BassNet.Registration("registration@licensing.example", "BASS_REGISTRATION_KEY");

            bool result = InitBass();
            BASSError errorCode = Un4seen.Bass.Bass.BASS_ErrorGetCode();

            if (result || errorCode == BASSError.BASS_ERROR_ALREADY) //Seems Bass has already been initialized
            {
                try
                {
                    // Encoder output goes beside the destination under a temporary name; for
                    // example, "track.mp3" becomes "track.mp3~" followed by the current tick
                    // count.
                    string tempFilename = destinationFileName + "~" + DateTime.Now.Ticks;

                    LoadPlugins();

                    EncodeFile(sourceFileName, tempFilename, quality);

                    // The destination is written only after encoding has finished.
                    CreateFileWithTags(tempFilename, destinationFileName);


                }
                catch (IOException)
                {
                    // IOException passes through unwrapped, so callers can tell BASS file-open
                    // failures apart. These come from HandleBassErrorAndThrow in TryLoadPlugin or
                    // from the stream creation outside EncodeFile's try. Everything else is
                    // wrapped with the source and destination.
                    throw;
                }
                catch (Exception e)
                {
                    throw new Exception($"Unable to transcode file (1). Source: {sourceFileName}. Destination: {destinationFileName}.", e);
                }
                finally
                {

                    FreePlugins();
                    Un4seen.Bass.Bass.BASS_Free();
                }
            }
            else
            {
                // Initialisation failed with an error other than ALREADY; the message includes the
                // current BASS error code.
                throw new Exception(GetErrorMessageWithBassErrorCode("Unable to initialize bass."));
            }
        }
    }

    private void EncodeFile(string sourceFileName, string destinationFileName, int quality)
    {
        var destinationFolder = Path.GetDirectoryName(destinationFileName);

        EnsureFolder(destinationFolder);

        // A decode-only stream produces samples only when the loop below pulls them.
        int decodedHandle = Un4seen.Bass.Bass.BASS_StreamCreateFile(sourceFileName, 0L, 0L, BASSFlag.BASS_STREAM_DECODE);
        if (decodedHandle == 0)
        {
            // This is raised outside the try below, so a FILEOPEN error here reaches the caller as
            // an IOException.
            HandleBassErrorAndThrow($"Bass.BASS_StreamCreateFile failed. Source: {sourceFileName}. Destination: {destinationFileName}");
        }

        var length = Un4seen.Bass.Bass.BASS_ChannelGetLength(decodedHandle, BASSMode.BASS_POS_BYTES);
        _ = Un4seen.Bass.Bass.BASS_ChannelBytes2Seconds(decodedHandle, length); // the total time length

        var buffer = new byte[CHUNK_SIZE]; // local data buffer

        // Example: quality 192 gives "<lame path>" -h -b 192 - "<temp file>". The lone "-" makes
        // LAME read the audio from standard input, where BASSenc writes it, and quality is passed
        // as the bitrate.
        var cmdArguments = $"\"{_apiConfiguration.LameExePath}\" -h -b {quality.ToString()} - \"{destinationFileName}\"";

        int encoderHandle = 0;

        try
        {
            // BASSenc starts this command line and feeds it everything decoded from decodedHandle;
            // a zero handle means the encoder could not be started.
            encoderHandle = BassEnc.BASS_Encode_Start(decodedHandle, cmdArguments, BASSEncode.BASS_ENCODE_DEFAULT, null, nint.Zero);

            if (encoderHandle != 0)
            {
                // Each BASS_ChannelGetData call decodes the next chunk, which the attached encoder
                // receives; the buffer contents themselves are not used. The stream stops being
                // ACTIVE_PLAYING at its end, and that ends the loop.
                while (Un4seen.Bass.Bass.BASS_ChannelIsActive(decodedHandle) == BASSActive.BASS_ACTIVE_PLAYING)
                {
                    var position = Un4seen.Bass.Bass.BASS_ChannelGetPosition(decodedHandle, BASSMode.BASS_POS_BYTES);

                    _logger.Debug($"Reading {CHUNK_SIZE} bytes in stream {decodedHandle}. Position is {position}.");

                    _ = Un4seen.Bass.Bass.BASS_ChannelBytes2Seconds(decodedHandle, position);
                    _ = Un4seen.Bass.Bass.BASS_ChannelGetData(decodedHandle, buffer, CHUNK_SIZE);
                }
            }
            else
            {
                // This is inside the try, so the exception is rewrapped below as a plain Exception
                // even when the BASS error is FILEOPEN.
                HandleBassErrorAndThrow($"Unable to encode stream. Source: {sourceFileName}. Destination: {destinationFileName}");
            }
        }
        catch (Exception e)
        {
            throw new Exception($"Unable to encode stream. Source: {sourceFileName}. Destination: {destinationFileName}", e);
        }
        finally
        {
            // The encoder is stopped before the stream it is attached to is freed, on both the
            // success and failure paths.
            _ = BassEnc.BASS_Encode_Stop(encoderHandle);
            Un4seen.Bass.Bass.BASS_StreamFree(decodedHandle);
        }
    }

    /// <summary>
    /// Checks run in this order: bin path set, LAME path set, LAME file present. The first failure
    /// throws. The plugin folder itself comes from _pluginPath or BassBinariesRootPath.
    /// </summary>
    private void CheckDependencies()
    {
        if (string.IsNullOrEmpty(_apiConfiguration.ApplicationBinPath))
        {
            throw new ArgumentException("DllPath has not been set");
        }

        if (string.IsNullOrEmpty(_apiConfiguration.LameExePath))
        {
            throw new ArgumentException("LameEncoderPath has not been set");
        }

        if (!File.Exists(_apiConfiguration.LameExePath))
        {
            throw new FileNotFoundException($"Lame.exe could not be found. Looked here: '{_apiConfiguration.LameExePath}'.", _apiConfiguration.LameExePath);
        }
    }

    private bool InitBass()
    {
        try
        {
            // Device 0 is BASS's no-sound device, which suits decode-only work; 44100 is the
            // output rate in Hz.
            return Un4seen.Bass.Bass.BASS_Init(0, 44100, BASSInit.BASS_DEVICE_DEFAULT, IntPtr.Zero);
        }
        catch (Exception e)
        {
            // The wrapped message carries both the BASS error code and BassBinariesRootPath.
            throw new Exception(GetErrorMessageWithBassErrorCode("Unable to initialize bass. DllPath: " + _apiConfiguration.BassBinariesRootPath), e);
        }
    }

    private void LoadPlugins()
    {
        foreach (var plugin in _bassPlugins)
        {
            // Progress is written to the console, not to _logger.
            Console.WriteLine("Will load plugin " + plugin.FileName);
            TryLoadPlugin(plugin);
        }
    }

    private void TryLoadPlugin(BassPlugin plugin)
    {
        // Example: the CliConv constructor with "<dir>" loads "<dir>\bassflac.dll". The main
        // constructor with root "<root>" loads "<root>\x64\bassflac.dll", so on that path it
        // always expects the 64-bit plugins.
        var path = Path.Combine(_pluginPath ?? Path.Combine(_apiConfiguration.BassBinariesRootPath, "x64"), plugin.FileName);

        plugin.Handle = Un4seen.Bass.Bass.BASS_PluginLoad(path);

        // A zero handle is accepted only for ALREADY; any other error throws, as an IOException
        // when it is FILEOPEN.
        if (plugin.Handle == 0)
        {
            if (Un4seen.Bass.Bass.BASS_ErrorGetCode() != BASSError.BASS_ERROR_ALREADY)
            {
                HandleBassErrorAndThrow($"Unable to load plugin: {plugin.FileName}.");
            }
        }
    }

    private void FreePlugins()
    {
        // Callers already hold this lock; C# locks are reentrant on the same thread, so taking it
        // again here does not block.
        lock (BassNativeLock.Instance)
        {
            foreach (var plugin in _bassPlugins)
            {
                Un4seen.Bass.Bass.BASS_PluginFree(plugin.Handle);
            }
        }
    }

    private void HandleBassErrorAndThrow(string errorMessage)
    {
        // GetErrorMessageWithBassErrorCode reads the error code again, and both reads match
        // because no BASS call runs in between.
        var errorCode = Un4seen.Bass.Bass.BASS_ErrorGetCode();
        errorMessage = GetErrorMessageWithBassErrorCode(errorMessage);

        // Only FILEOPEN becomes an IOException, which TranscodeFile lets through unwrapped.
        if (errorCode == BASSError.BASS_ERROR_FILEOPEN)
        {
            throw new IOException(errorMessage);
        }
        throw new Exception(errorMessage);
    }

    private string GetErrorMessageWithBassErrorCode(string errorMessage)
    {
        // Reads BASS's last error at call time, so it must be called directly after the failing
        // BASS call.
        var errorCode = Un4seen.Bass.Bass.BASS_ErrorGetCode();

        return $"{errorMessage} BASS ERROR CODE: {errorCode}";
    }

    /// <summary>
    /// Reads the whole temporary file into memory, then writes the destination in order: a 103-byte
    /// ID3v2 block, the encoded content and a 128-byte ID3v1 block. Finally it deletes the
    /// temporary file.
    /// </summary>
    private void CreateFileWithTags(string tempFileName, string destinationFileName)
    {
        // wrap the encoded file with ID3v2.4 and ID3v1 tags.

        FileStream fsSource = File.OpenRead(tempFileName);

        try
        {
            // Lengths above int.MaxValue bytes make these conversions throw, and the outer catch
            // then reports a read failure.
            byte[] bufContent = new byte[fsSource.Length];
            int intContentLength = Convert.ToInt32(fsSource.Length);
            fsSource.ReadExactly(bufContent, 0, Convert.ToInt32(fsSource.Length));
            // The source is closed before the destination is created; the finally closes it again,
            // which FileStream allows.
            fsSource.Close();

            // ensure output folder
            var destinationFolder = Path.GetDirectoryName(destinationFileName);

            EnsureFolder(destinationFolder);

            // File.Create truncates any existing destination.
            FileStream fsDest = File.Create(destinationFileName);

            try
            {
                // 103 = a 10-byte header plus three 31-byte frames; the size field below counts
                // only the 93 frame bytes (3 × 31), because ID3v2 sizes exclude the 10-byte
                // header.
                byte[] bufTagBefore = new byte[103];
                byte[] bufTagAfter = new byte[128];

                // header (10 bytes)
                bufTagBefore[0x00] = 0x49; // I
                bufTagBefore[0x01] = 0x44; // D
                bufTagBefore[0x02] = 0x33; // 3
                bufTagBefore[0x03] = 0x04; // ver
                bufTagBefore[0x04] = 0x00; // rev
                bufTagBefore[0x05] = 0x00; // flags
                bufTagBefore[0x06] = 0x00; // size, 0x0000005D (93)
                bufTagBefore[0x07] = 0x00;
                bufTagBefore[0x08] = 0x00;
                // Both 93 and 21 are below 128, so placing them in the last byte is also valid for
                // ID3v2.4's synchsafe integers, which use 7 bits per byte.
                bufTagBefore[0x09] = 0x5D;

                // text frames (31 bytes each)
                // Title
                bufTagBefore[0x0A] = 0x54; // T
                bufTagBefore[0x0B] = 0x49; // I
                bufTagBefore[0x0C] = 0x54; // T
                bufTagBefore[0x0D] = 0x32; // 2
                bufTagBefore[0x0E] = 0x00; // size, 0x00000015 (21)
                bufTagBefore[0x0F] = 0x00; //
                bufTagBefore[0x10] = 0x00; //
                bufTagBefore[0x11] = 0x15; //
                bufTagBefore[0x12] = 0x00; // flags
                bufTagBefore[0x13] = 0x00; //
                bufTagBefore[0x14] = 0x01; // encodign, 0x01 (unicode)
                bufTagBefore[0x15] = 0xFF; // BOM
                bufTagBefore[0x16] = 0xFE; //
                bufTagBefore[0x17] = 0x63; // 'c'
                bufTagBefore[0x18] = 0x00;
                bufTagBefore[0x19] = 0x6F; // 'o'
                bufTagBefore[0x1A] = 0x00;
                bufTagBefore[0x1B] = 0x6E; // 'n'
                bufTagBefore[0x1C] = 0x00;
                bufTagBefore[0x1D] = 0x76; // 'v'
                bufTagBefore[0x1E] = 0x00;
                bufTagBefore[0x1F] = 0x65; // 'e'
                bufTagBefore[0x20] = 0x00;
                bufTagBefore[0x21] = 0x72; // 'r'
                bufTagBefore[0x22] = 0x00;
                bufTagBefore[0x23] = 0x74; // 't'
                bufTagBefore[0x24] = 0x00;
                bufTagBefore[0x25] = 0x65; // 'e'
                bufTagBefore[0x26] = 0x00;
                bufTagBefore[0x27] = 0x64; // 'd'
                bufTagBefore[0x28] = 0x00;

                // Lead performer
                bufTagBefore[0x29] = 0x54; // T
                bufTagBefore[0x2A] = 0x50; // P
                bufTagBefore[0x2B] = 0x45; // E
                bufTagBefore[0x2C] = 0x31; // 1
                bufTagBefore[0x2D] = 0x00; // size, 0x00000015 (21)
                bufTagBefore[0x2E] = 0x00; //
                bufTagBefore[0x2F] = 0x00; //
                bufTagBefore[0x30] = 0x15; //
                bufTagBefore[0x31] = 0x00; // flags
                bufTagBefore[0x32] = 0x00; //
                bufTagBefore[0x33] = 0x01; // encodign, 0x01 (unicode)
                bufTagBefore[0x34] = 0xFF; // BOM
                bufTagBefore[0x35] = 0xFE; //
                bufTagBefore[0x36] = 0x63; // 'c'
                bufTagBefore[0x37] = 0x00;
                bufTagBefore[0x38] = 0x6F; // 'o'
                bufTagBefore[0x39] = 0x00;
                bufTagBefore[0x3A] = 0x6E; // 'n'
                bufTagBefore[0x3B] = 0x00;
                bufTagBefore[0x3C] = 0x76; // 'v'
                bufTagBefore[0x3D] = 0x00;
                bufTagBefore[0x3E] = 0x65; // 'e'
                bufTagBefore[0x3F] = 0x00;
                bufTagBefore[0x40] = 0x72; // 'r'
                bufTagBefore[0x41] = 0x00;
                bufTagBefore[0x42] = 0x74; // 't'
                bufTagBefore[0x43] = 0x00;
                bufTagBefore[0x44] = 0x65; // 'e'
                bufTagBefore[0x45] = 0x00;
                bufTagBefore[0x46] = 0x64; // 'd'
                bufTagBefore[0x47] = 0x00;

                // album
                bufTagBefore[0x48] = 0x54; // T
                bufTagBefore[0x49] = 0x41; // A
                bufTagBefore[0x4A] = 0x4C; // L
                bufTagBefore[0x4B] = 0x42; // B
                bufTagBefore[0x4C] = 0x00; // size, 0x00000015 (21)
                bufTagBefore[0x4D] = 0x00; //
                bufTagBefore[0x4E] = 0x00; //
                bufTagBefore[0x4F] = 0x15; //
                bufTagBefore[0x50] = 0x00; // flags
                bufTagBefore[0x51] = 0x00; //
                bufTagBefore[0x52] = 0x01; // encoding, 0x01 (unicode)
                bufTagBefore[0x53] = 0xFF; // BOM
                bufTagBefore[0x54] = 0xFE; //
                bufTagBefore[0x55] = 0x63; // 'c'
                bufTagBefore[0x56] = 0x00;
                bufTagBefore[0x57] = 0x6F; // 'o'
                bufTagBefore[0x58] = 0x00;
                bufTagBefore[0x59] = 0x6E; // 'n'
                bufTagBefore[0x5A] = 0x00;
                bufTagBefore[0x5B] = 0x76; // 'v'
                bufTagBefore[0x5C] = 0x00;
                bufTagBefore[0x5D] = 0x65; // 'e'
                bufTagBefore[0x5E] = 0x00;
                bufTagBefore[0x5F] = 0x72; // 'r'
                bufTagBefore[0x60] = 0x00;
                bufTagBefore[0x61] = 0x74; // 't'
                bufTagBefore[0x62] = 0x00;
                bufTagBefore[0x63] = 0x65; // 'e'
                bufTagBefore[0x64] = 0x00;
                bufTagBefore[0x65] = 0x64; // 'd'
                bufTagBefore[0x66] = 0x00;


                // The ID3v1 block is 128 bytes starting with "TAG". Text placed at 0x21 = 3 + 30
                // lands in the artist field, after the 30-byte title field, and the last byte
                // (offset 127) is also set.
                bufTagAfter[0x00] = 0x54; // T
                bufTagAfter[0x01] = 0x41; // A
                bufTagAfter[0x02] = 0x47; // G
                for (int i = 0x03; i < 128; i++)
                {
                    bufTagAfter[i] = 0x00;
                }
                bufTagAfter[0x21] = 0x63; // 'c'
                bufTagAfter[0x22] = 0x6F; // 'o'
                bufTagAfter[0x23] = 0x6E; // 'n'
                bufTagAfter[0x24] = 0x76; // 'v'
                bufTagAfter[0x25] = 0x65; // 'e'
                bufTagAfter[0x26] = 0x72; // 'r'
                bufTagAfter[0x27] = 0x74; // 't'
                bufTagAfter[0x28] = 0x65; // 'e'
                bufTagAfter[0x29] = 0x64; // 'd'
                bufTagAfter[0x7F] = 0xFF;

                // write tags around the content
                fsDest.Write(bufTagBefore, 0, 103);
                fsDest.Write(bufContent, 0, intContentLength);
                fsDest.Write(bufTagAfter, 0, 128);
                fsDest.Close();

                // The temporary file is deleted only after the tagged copy has been fully written
                // and closed.
                File.Delete(tempFileName);
            }
            catch (Exception e)
            {
                // The outer catch catches this wrap as well, so write failures arrive as "Unable
                // to read file" around "Unable to write tags".
                throw new Exception("Unable to write tags to file: " + destinationFileName, e);
            }
            finally
            {
                fsDest.Close();
            }
        }
        catch (Exception e)
        {
            throw new Exception("Unable to read file: " + tempFileName, e);
        }
        finally
        {
            fsSource.Close();
        }
    }

    /// <summary>
    /// A null path, as for a bare file name, is skipped; CreateDirectory succeeds for a folder that
    /// already exists, and any failure, including the existence check, is wrapped with the path.
    /// </summary>
    private void EnsureFolder(string? path)
    {
        try
        {
            if (path != null)
            {
                _ = Directory.CreateDirectory(path);

                if (!Directory.Exists(path))
                {
                    throw new Exception("Created folder but it does not exist.");
                }
            }
        }
        catch (Exception e)
        {
            throw new Exception("Unable to create folder: " + path, e);
        }
    }

    /// <summary>
    /// start and end are seconds into the source, and the flow matches TranscodeFile except that
    /// SplitFile does the encoding. Here no IOException is passed through: every failure is printed
    /// to the console and wrapped.
    /// </summary>
    public void ExtractSubtrack(string sourceFileName, string destinationFileName, int quality, int start, int end)
    {
        CheckDependencies();

        if (!File.Exists(sourceFileName))
        {
            throw new FileNotFoundException("Unable to read or find file.", sourceFileName);
        }

        lock (BassNativeLock.Instance)
        {

            BassNet.Registration("registration@licensing.example", "BASS_REGISTRATION_KEY");

            bool result = InitBass();
            BASSError errorCode = Un4seen.Bass.Bass.BASS_ErrorGetCode();

            if (result || errorCode == BASSError.BASS_ERROR_ALREADY) //Seems Bass has already been initialized
            {
                try
                {
                    string tempFilename = destinationFileName + "~" + DateTime.Now.Ticks;

                    LoadPlugins();

                    SplitFile(sourceFileName, tempFilename, quality, start, end);

                    CreateFileWithTags(tempFilename, destinationFileName);


                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message + "\n" + e.StackTrace + "\n");
                    throw new Exception($"Unable to transcode file (1). Source: {sourceFileName}. Destination: {destinationFileName}.", e);
                }
                finally
                {

                    FreePlugins();
                    Un4seen.Bass.Bass.BASS_Free();
                }
            }

            else
            {
                throw new Exception(GetErrorMessageWithBassErrorCode("Unable to initialize bass."));
            }
        }
    }

    private void SplitFile(string sourceFileName, string destinationFileName, int quality, int start, int end)
    {
        var destinationFolder = Path.GetDirectoryName(destinationFileName);

        EnsureFolder(destinationFolder);

        int decodedHandle = Un4seen.Bass.Bass.BASS_StreamCreateFile(sourceFileName, 0L, 0L, BASSFlag.BASS_STREAM_DECODE);
        if (decodedHandle == 0)
        {
            HandleBassErrorAndThrow($"Bass.BASS_StreamCreateFile failed. Source: {sourceFileName}. Destination: {destinationFileName}");
        }

        var length = Un4seen.Bass.Bass.BASS_ChannelGetLength(decodedHandle, BASSMode.BASS_POS_BYTES);
        _ = Un4seen.Bass.Bass.BASS_ChannelBytes2Seconds(decodedHandle, length); // the total time length

        var buffer = new byte[CHUNK_SIZE]; // local data buffer

        var cmdArguments = $"\"{_apiConfiguration.LameExePath}\" -h -b {quality.ToString()} - \"{destinationFileName}\"";

        int encoderHandle = 0;


        // Only a positive start seeks; 0 or a negative value encodes from the beginning. Example:
        // start 30 is converted to a byte offset using the stream's format, and the decoder moves
        // there before the encoder is attached.
        if (start > 0)
        {
            var sample = Un4seen.Bass.Bass.BASS_ChannelSeconds2Bytes(decodedHandle, start);
            _ = Un4seen.Bass.Bass.BASS_ChannelSetPosition(decodedHandle, sample, BASSMode.BASS_POS_BYTES);
        }

        try
        {
            // The encoder is attached after the seek, so no audio before start reaches LAME.
            encoderHandle = BassEnc.BASS_Encode_Start(decodedHandle, cmdArguments, BASSEncode.BASS_ENCODE_DEFAULT, null, nint.Zero);
            if (encoderHandle != 0)
            {
                while (Un4seen.Bass.Bass.BASS_ChannelIsActive(decodedHandle) == BASSActive.BASS_ACTIVE_PLAYING)
                {
                    var position = Un4seen.Bass.Bass.BASS_ChannelGetPosition(decodedHandle, BASSMode.BASS_POS_BYTES);

                    var seconds = Un4seen.Bass.Bass.BASS_ChannelBytes2Seconds(decodedHandle, position);

                    // The check runs before each read, so output can extend past end by up to one
                    // CHUNK_SIZE chunk. Example: start 30 and end 90 stop at the first position at
                    // or beyond 90 s. If end <= start, nothing is encoded; if end is past the
                    // track, the stream's end stops the loop.
                    if (seconds >= end)
                    {
                        _logger.Debug($"Break on {position}/{seconds}.");
                        break;
                    }

                    _logger.Debug($"Reading {CHUNK_SIZE} bytes in stream {decodedHandle}. Position is {position}.");

                    _ = Un4seen.Bass.Bass.BASS_ChannelBytes2Seconds(decodedHandle, position);
                    _ = Un4seen.Bass.Bass.BASS_ChannelGetData(decodedHandle, buffer, CHUNK_SIZE);
                }
            }
            else
            {
                HandleBassErrorAndThrow($"Unable to encode stream. Source: {sourceFileName}. Destination: {destinationFileName}");
            }
        }
        catch (Exception e)
        {
            Console.WriteLine(e.Message + "\n" + e.StackTrace + "\n");
            throw new Exception($"Unable to split stream. Source: {sourceFileName}. Destination: {destinationFileName}", e);
        }
        finally
        {
            _ = BassEnc.BASS_Encode_Stop(encoderHandle);
            Un4seen.Bass.Bass.BASS_StreamFree(decodedHandle);
        }
    }
}
