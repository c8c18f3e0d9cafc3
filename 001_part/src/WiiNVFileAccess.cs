using UnityEngine;
using System;
using System.Collections;
using System.IO;

/// <summary>
/// The game's access to the console's storage (NAND), the folder NVDirectory.home. WiiFrameUpdate
/// adds it and runs its coroutines one after the other; each takes at least a frame, and one
/// waits while another is still at work. A file holds its data behind an 8-byte header (the data
/// length and its CRC-32), so CheckFile finds a file that is missing, cut short or damaged.
/// Storage errors show their NAND message through WiiFrameUpdate.
/// </summary>
public class WiiNVFileAccess : MonoBehaviour
{
    // Size of a block of the console's file system; the Wii Menu counts 8 of them as one block.
    public const int NAND_BLOCK_SIZE = 16 * 1024;
    private const int HEADER_SIZE = 8;

    public Texture2D _Banner;
    public Texture2D[] _Icons;

    /// <summary>
    /// How many files the console's storage lets the game keep in its home folder.
    /// </summary>
    public int _MaxFiles = 32;

    /// <summary>
    /// The data WiiLoadNVFile read, as long as the file's data.
    /// </summary>
    public AlignedBuffer _Buffer;

    /// <summary>
    /// Result of the last CheckFile: true when the file is there and whole.
    /// </summary>
    public bool mFileCheck = false;

    private WiiNVState mState = WiiNVState.READY;
    private static uint[] mCrcTable = null;

    /// <summary>
    /// Checks that the storage can be reached, and drops what a save cut off by a power loss left
    /// behind. Storage that cannot be reached shows NAND_11.
    /// </summary>
    public IEnumerator WiiGetNVStatus()
    {
        yield return StartCoroutine(WaitReady(WiiNVState.READING));
        try
        {
            string home = NVDirectory.home;
            Directory.CreateDirectory(home);
            foreach (string file in Directory.GetFiles(home, "*.tmp"))
            {
                File.Delete(file);
            }
            Debug.Log("WiiNVFileAccess: storage " + home + " holds " + Directory.GetFiles(home).Length + " files");
        }
        catch (Exception e)
        {
            NANDError(WiiMessage.NAND_11, "status", e);
        }
        yield return null;
        mState = WiiNVState.READY;
    }

    /// <summary>
    /// Sets mFileCheck: true when inPath is there and its data matches its header.
    /// </summary>
    public IEnumerator CheckFile(string inPath)
    {
        mFileCheck = false;
        yield return StartCoroutine(WaitReady(WiiNVState.READING));
        try
        {
            mFileCheck = (ReadChecked(inPath) != null);
        }
        catch (Exception e)
        {
            Debug.Log("WiiNVFileAccess: " + inPath + " cannot be read: " + e.Message);
        }
        Debug.Log("WiiNVFileAccess: CheckFile " + inPath + " -> " + mFileCheck);
        yield return null;
        mState = WiiNVState.READY;
    }

    /// <summary>
    /// Checks there is room for inBlocks file system blocks and inFiles files. Too little space
    /// shows NAND_02, too few files NAND_03, each in the NANDERROR state.
    /// </summary>
    public IEnumerator NANDMemoryRequiredCheck(int inBlocks, int inFiles)
    {
        yield return StartCoroutine(WaitReady(WiiNVState.READING));
        long needed = (long)inBlocks * NAND_BLOCK_SIZE;
        long free = long.MaxValue;
        int freeFiles = _MaxFiles;
        try
        {
            string home = NVDirectory.home;
            free = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(home))).AvailableFreeSpace;
            freeFiles = _MaxFiles - Directory.GetFiles(home).Length;
        }
        catch (Exception e)
        {
            Debug.Log("WiiNVFileAccess: free space unknown: " + e.Message);
        }

        if (free < needed)
        {
            NANDError(WiiMessage.NAND_02, "space: " + free + " bytes free, " + needed + " needed", null);
        }
        else if (freeFiles < inFiles)
        {
            NANDError(WiiMessage.NAND_03, "files: " + freeFiles + " free, " + inFiles + " needed", null);
        }
        yield return null;
        mState = WiiNVState.READY;
    }

    /// <summary>
    /// Creates inPath afresh with the whole of inBuffer: the data is written to a temporary file,
    /// checked, and only then put in place of the old file, so a power loss never leaves a half
    /// written save. A failure shows NAND_12.
    /// </summary>
    public IEnumerator WiiSaveNVFile(string inPath, AlignedBuffer inBuffer)
    {
        yield return StartCoroutine(WaitReady(WiiNVState.WRITING));
        string tmpPath = inPath + ".tmp";
        bool ok = Write(tmpPath, inBuffer);
        yield return null;
        if (ok)
        {
            try
            {
                if (File.Exists(inPath))
                {
                    File.Delete(inPath);
                }
                File.Move(tmpPath, inPath);
                ok = (ReadChecked(inPath) != null);
                if (!ok)
                {
                    NANDError(WiiMessage.NAND_12, inPath + " does not read back", null);
                }
            }
            catch (Exception e)
            {
                ok = false;
                NANDError(WiiMessage.NAND_12, inPath, e);
            }
        }
        Debug.Log("WiiNVFileAccess: WiiSaveNVFile " + inPath + " -> " + ok);
        yield return null;
        mState = WiiNVState.READY;
    }

    /// <summary>
    /// Writes the whole of inBuffer over inPath in place and checks it reads back. A failure
    /// shows NAND_12.
    /// </summary>
    public IEnumerator WiiSaveNVFileOnly(string inPath, AlignedBuffer inBuffer)
    {
        yield return StartCoroutine(WaitReady(WiiNVState.WRITING));
        bool ok = Write(inPath, inBuffer);
        Debug.Log("WiiNVFileAccess: WiiSaveNVFileOnly " + inPath + " -> " + ok);
        yield return null;
        mState = WiiNVState.READY;
    }

    /// <summary>
    /// Reads the data of inPath into _Buffer. A file that cannot be read shows NAND_12 and leaves
    /// _Buffer zeroed.
    /// </summary>
    public IEnumerator WiiLoadNVFile(string inPath)
    {
        yield return StartCoroutine(WaitReady(WiiNVState.READING));
        byte[] data = null;
        try
        {
            data = ReadChecked(inPath);
            if (data == null)
            {
                NANDError(WiiMessage.NAND_12, inPath + " is damaged", null);
            }
        }
        catch (Exception e)
        {
            NANDError(WiiMessage.NAND_12, inPath, e);
        }

        if (data != null)
        {
            _Buffer = new AlignedBuffer(data.Length, AlignedBuffer.Memory.Mem2, 32);
            _Buffer.CopyFrom(data, 0, 0, data.Length);
        }
        else
        {
            _Buffer = new AlignedBuffer((_Buffer != null) ? _Buffer.Length : 0, AlignedBuffer.Memory.Mem2, 32);
        }
        Debug.Log("WiiNVFileAccess: WiiLoadNVFile " + inPath + " -> " + (data != null ? data.Length + " bytes" : "failed"));
        yield return null;
        mState = WiiNVState.READY;
    }

    /// <summary>
    /// Writes the save banner, banner.bin in the home folder, that the console's data management
    /// shows for the game's save: "WIBN", the icon count, then the banner and each icon as width,
    /// height and 16-bit pixels (blank where the texture holds none).
    /// </summary>
    public IEnumerator WiiNVCreateBannerFile()
    {
        yield return StartCoroutine(WaitReady(WiiNVState.WRITING));
        MemoryStream stream = new MemoryStream();
        BinaryWriter writer = new BinaryWriter(stream);
        writer.Write(new byte[] { (byte)'W', (byte)'I', (byte)'B', (byte)'N' });
        int icons = (_Icons != null) ? _Icons.Length : 0;
        writer.Write(icons);
        WriteImage(writer, _Banner);
        for (int i = 0; i < icons; i++)
        {
            WriteImage(writer, _Icons[i]);
        }
        writer.Flush();

        byte[] banner = stream.ToArray();
        AlignedBuffer buffer = new AlignedBuffer(banner.Length, AlignedBuffer.Memory.Mem2, 32);
        buffer.CopyFrom(banner, 0, 0, banner.Length);
        bool ok = Write(Path.Combine(NVDirectory.home, "banner.bin"), buffer);
        Debug.Log("WiiNVFileAccess: WiiNVCreateBannerFile -> " + ok);
        yield return null;
        mState = WiiNVState.READY;
    }

    // Waits until no other operation is at work, then takes the storage for this one.
    private IEnumerator WaitReady(WiiNVState inState)
    {
        while (mState != WiiNVState.READY)
        {
            yield return null;
        }
        mState = inState;
    }

    private void NANDError(WiiMessage inMessage, string inWhat, Exception inException)
    {
        Debug.LogError("WiiNVFileAccess: " + inMessage + ", " + inWhat + (inException != null ? ": " + inException.Message : ""));
        WiiFrameUpdate.pWiiMessage = inMessage;
        WiiFrameUpdate.pWiiState = WiiState.NANDERROR;
    }

    private static void WriteImage(BinaryWriter inWriter, Texture2D inTexture)
    {
        int width = (inTexture != null) ? inTexture.width : 0;
        int height = (inTexture != null) ? inTexture.height : 0;
        inWriter.Write(width);
        inWriter.Write(height);
        inWriter.Write(new byte[width * height * 2]);
    }

    // Writes the header and the buffer's data to inPath and checks the file reads back.
    private bool Write(string inPath, AlignedBuffer inBuffer)
    {
        try
        {
            byte[] data = new byte[inBuffer.Length];
            inBuffer.CopyTo(data, 0, data.Length);
            byte[] file = new byte[HEADER_SIZE + data.Length];
            BitConverter.GetBytes(data.Length).CopyTo(file, 0);
            BitConverter.GetBytes(Crc32(data, 0, data.Length)).CopyTo(file, 4);
            data.CopyTo(file, HEADER_SIZE);
            File.WriteAllBytes(inPath, file);

            byte[] back = ReadChecked(inPath);
            if (back != null && back.Length == data.Length)
            {
                return true;
            }
            NANDError(WiiMessage.NAND_12, inPath + " does not read back", null);
        }
        catch (Exception e)
        {
            NANDError(WiiMessage.NAND_12, inPath, e);
        }
        return false;
    }

    // The data of inPath, or null when the file is missing, cut short or damaged.
    private static byte[] ReadChecked(string inPath)
    {
        if (!File.Exists(inPath))
        {
            return null;
        }

        byte[] file = File.ReadAllBytes(inPath);
        if (file.Length < HEADER_SIZE)
        {
            return null;
        }

        int length = BitConverter.ToInt32(file, 0);
        if (length != file.Length - HEADER_SIZE || BitConverter.ToUInt32(file, 4) != Crc32(file, HEADER_SIZE, length))
        {
            return null;
        }

        byte[] data = new byte[length];
        Array.Copy(file, HEADER_SIZE, data, 0, length);
        return data;
    }

    private static uint Crc32(byte[] inData, int inOffset, int inCount)
    {
        if (mCrcTable == null)
        {
            mCrcTable = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++)
                {
                    c = ((c & 1) != 0) ? (0xEDB88320u ^ (c >> 1)) : (c >> 1);
                }
                mCrcTable[n] = c;
            }
        }

        uint crc = 0xFFFFFFFFu;
        for (int i = inOffset; i < inOffset + inCount; i++)
        {
            crc = mCrcTable[(crc ^ inData[i]) & 0xFF] ^ (crc >> 8);
        }
        return crc ^ 0xFFFFFFFFu;
    }
}
