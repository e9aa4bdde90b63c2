/*
 * Persists the game's data: it serializes objects to XML files and strings, checks that a file
 * holds well-formed XML, and handles recorded voice clips. TrimSilence cuts the quiet samples from
 * both ends of a clip, measured against the clip's own peak. SaveAudioClip writes a clip as 16-bit
 * PCM WAV under Application.persistentDataPath in a fixed order: CreateEmpty reserves a zeroed
 * 44-byte header, ConvertAndWrite appends the samples, and WriteHeader then seeks back to fill in
 * sizes that depend on the finished file length. Most failures are caught and only logged when
 * DEBUG is set.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Text;
using System;
using System.IO.IsolatedStorage;

public class FileManager
{
    /// <summary>
    /// Gates every Debug.Log in this class. While it is false, caught errors produce no output at
    /// all.
    /// </summary>
    protected static bool DEBUG = false;

    //XML Serialization
    public static void SerializeData<T>(T data, string filePath)
    {
        System.Xml.Serialization.XmlSerializer XmlMapper = new System.Xml.Serialization.XmlSerializer(typeof(T));
        // Writes to a .tmp sibling first and replaces the target only after serialization has run,
        // so a failure while writing leaves the previous file in place. The XML is written as
        // UTF-16 through Encoding.Unicode. Only IOException is caught: it removes the temporary
        // file, and the method returns without reporting the failure.
        string tmpFilePath = filePath + ".tmp";
        try
        {
            using (System.IO.FileStream oStream = new System.IO.FileStream(tmpFilePath, System.IO.FileMode.Create))
            {
                TextWriter oWriter = new StreamWriter(oStream, Encoding.Unicode);
                XmlMapper.Serialize(oWriter, data);
            }

            if (System.IO.File.Exists(filePath))
            {
                System.IO.File.Delete(filePath);
            }
            File.Move(tmpFilePath, filePath);
        }
        catch (System.IO.IOException exception)
        {
            if (System.IO.File.Exists(tmpFilePath))
            {
                System.IO.File.Delete(tmpFilePath);
            }
            if (DEBUG)
            {
                Debug.Log("ScriptSerializeDeserializeData serializeData => " + exception.Message);
            }
        }
    }


    /// <summary>
    /// Returns default(T), which is null for reference types, when reading fails with an
    /// XmlException, an IsolatedStorageException or an IOException. A missing file counts as an
    /// IOException, so callers must check for the default value instead of expecting an exception.
    /// </summary>
    public static T DeserializeData<T>(string filePath)
    {
        System.Xml.Serialization.XmlSerializer XmlMapper = new System.Xml.Serialization.XmlSerializer(typeof(T));
        T tmp = default(T);
        try
        {
            using (StreamReader reader = new StreamReader(filePath))
            {
                tmp = (T)XmlMapper.Deserialize(reader);
            }
            return tmp;
        }
        catch (XmlException)
        {
            return tmp;
        }
        catch (InvalidOperationException exception) when (exception.InnerException is XmlException)
        {
            // The serializer wraps the parse error of a malformed file.
            return tmp;
        }
        catch (IsolatedStorageException)
        {
            return tmp;
        }
        catch (IOException)
        {
            return tmp;
        }
    }

    /// <summary>
    /// Checks only that the file exists and parses as well-formed XML, not that it matches any
    /// type. Any other exception than XmlException propagates to the caller.
    /// </summary>
    public static bool IsCorrectXml(string filePath)
    {
        if (!System.IO.File.Exists(filePath))
        {
            return false;
        }
        try{
            XmlDocument mydoc = new XmlDocument();
            // A null resolver keeps the load from fetching external DTDs or entities.
            mydoc.XmlResolver = null;
            mydoc.Load(filePath);
            return true;
        }
        catch (XmlException)
        {
            return false;
        }
    }

    /// <summary>
    /// String counterpart of DeserializeData: it returns default(T) on the caught isolated-storage
    /// and IO errors and logs them only under DEBUG. Other exceptions propagate.
    /// </summary>
    public static T DeserializeDataFromString<T>(string text)
    {
        System.Xml.Serialization.XmlSerializer XmlMapper = new System.Xml.Serialization.XmlSerializer(typeof(T));
        T tmp = default(T);
        try
        {
            TextReader tReader = new StringReader(text);
            tmp = (T)XmlMapper.Deserialize(tReader);
            return tmp;
        }
        catch (IsolatedStorageException exception)
        {
            if (DEBUG)
            {
                Debug.Log("DeserializeDataFromString deserializeData => " + exception.Message);
            }
            return tmp;
        }
        catch (System.IO.IOException exception)
        {
            if (DEBUG)
            {
                Debug.Log("DeserializeDataFromString deserializeData => " + exception.Message);
            }
            return tmp;
        }
    }


    /// <summary>
    /// Produces the XML text that the kid request builders embed as a kid's state. It returns null
    /// only when an IOException is caught.
    /// </summary>
    public static string SerializeDataToString<T>(T data)
    {
        System.Xml.Serialization.XmlSerializer XmlMapper = new System.Xml.Serialization.XmlSerializer(typeof(T));
        try
        {
            StringWriter oWriter = new StringWriter();
            XmlMapper.Serialize(oWriter, data);
            oWriter.Close();
            // StringWriter still returns its accumulated text after Close, so reading it here
            // returns the full XML.
            return oWriter.ToString();
        }
        catch (System.IO.IOException exception)
        {
            if (DEBUG)
            {
                Debug.Log("ScriptSerializeDeserializeData serializeData => " + exception.Message);
            }
        }
        return null;
    }
    
    //Clip manager
    #region Clip manager
    
    public static AudioClip TrimSilence(AudioClip clip, float min, float padding = 0.1f )
    {
        if (DEBUG)
        {
            Debug.Log(clip.name + " : length " + clip.length + " samples " + clip.samples);
        }

        float[] samp = new float[clip.samples * clip.channels];
        // Copies all the clip's sample data out and forwards it with the clip's channel count and
        // frequency, so the trimmed clip keeps the source format.
        clip.GetData(samp, 0);
        if (DEBUG)
        {
            bool isAllZero = true;
            for (int i = 0; i < samp.Length; ++i)
            {
                isAllZero = samp[i] == 0 && isAllZero;
            }
            if (isAllZero)
            {
                Debug.Log("All values are 0 !!");
            }
        }

        return TrimSilence(new List<float>(samp), min, padding, clip.channels, clip.frequency);
    }
    
    public static AudioClip TrimSilence(List<float> samples, float min, float padding, int channels, int hz)
    {
        // Passes false for both flags, so the result is a 2D clip that is not streamed.
        return TrimSilence(samples, min, padding, channels, hz, false, false);
    }

    /// <summary>
    /// Min is a fraction of the loudest absolute sample, not an absolute level, and padding is in
    /// seconds, converted to a sample count. For example, min 0.1 with a peak of 0.8 gives a
    /// threshold of 0.08, and padding 0.1 at 44100 Hz keeps 4410 extra samples of each channel
    /// around the loud section. The list holds the channels interleaved and is cut at whole frames.
    /// It is trimmed in place and then copied into a new clip named TempClip.
    /// </summary>
    public static AudioClip TrimSilence(List<float> samples, float min, float padding, int channels, int hz, bool _3D, bool stream)
    {
        int samplecount=0;

        float maxVol = 0f;
        int NumberSamplesToPadd = (int)(hz * padding) * channels;

        for (samplecount = 0; samplecount < samples.Count; ++samplecount)
        {
            if (maxVol < Mathf.Abs(samples[samplecount])){
                maxVol = Mathf.Abs(samples[samplecount]);
            }
        }

        min *= maxVol;
        if (DEBUG)
        {
            Debug.Log("min leveled to " + min + " (max:" + maxVol + ")");
        }

        for (samplecount = 0; samplecount < samples.Count; ++samplecount)
        {
            if (Mathf.Abs(samples[samplecount]) > min)
            {
                if (DEBUG)
                {
                    Debug.Log("Start trim at " + samplecount);
                }
                break;
            }
        }

        // Backs the start up by the padding and clamps it at zero. If no sample exceeds the
        // threshold, as with all-zero input whose threshold is 0, the scan ends at Count, and only
        // the last padding-length samples survive this cut.
        samplecount -= samplecount % channels + NumberSamplesToPadd;
        if (samplecount < 0) samplecount = 0;

        samples.RemoveRange(0, samplecount);

        // Scans backward for the last loud sample. Index 0 is never tested, so the loop ends at 0
        // when no later sample is loud.
        for (samplecount = samples.Count - 1; samplecount > 0; --samplecount)
        {
            if (Mathf.Abs(samples[samplecount]) > min)
            {
                if (DEBUG)
                {
                    Debug.Log("End trim at " + samplecount + " on " + samples.Count);
                }
                break;
            }
        }

        // The tail is cut only when the last loud sample isn't already the final one. The end
        // keeps padding samples past it, capped at the list length so RemoveRange never gets a
        // negative count.
        if (samplecount < samples.Count - 1)
        {
            int tmp = samplecount + channels - samplecount % channels;
            tmp += NumberSamplesToPadd;
            if (tmp > samples.Count) tmp = samples.Count;
            samples.RemoveRange(tmp, samples.Count - tmp);
        }

        if (DEBUG)
        {
            Debug.Log("Samples count :" + samples.Count);
        }

        AudioClip clip = AudioClip.Create("TempClip", samples.Count / channels, channels, hz, _3D, stream);

        clip.SetData(samples.ToArray(), 0);
        return clip;
    }

    public static bool SaveAudioClip(AudioClip clip, string filename)
    {
        // The .wav extension is added only when the name lacks it, compared case-insensitively.
        // The path is resolved under Application.persistentDataPath, and any subfolders in the
        // name are created. The method returns true whenever no exception is thrown, and write
        // errors propagate.
        if (!filename.ToLower().EndsWith(".wav"))
        {
            filename += ".wav";
        }
        string filepath = Path.Combine(Application.persistentDataPath, filename);

        Directory.CreateDirectory(Path.GetDirectoryName(filepath));
        
        // The header must be written after the samples, because its RIFF size is read from the
        // finished stream length. The using block disposes the stream only after both writes.
        using (var fileStream = CreateEmpty(filepath)) 
        {
            ConvertAndWrite(fileStream, clip);
            WriteHeader(fileStream, clip);
        }

        return true;
    }

    /// <summary>
    /// Delete an audio file located in <c>Application.persistentDataPath</c>
    /// </summary>
    /// <param name="filename">The filename.</param>
    public static void DeleteAudioClip(string filename)
    {

        // The name is resolved without adding .wav, so callers must pass the extension that
        // SaveAudioClip appended. A file that doesn't exist is ignored.
        string filepath = Path.Combine(Application.persistentDataPath, filename);

        if (File.Exists(filepath))
        {
            File.Delete(filepath);
        }

    }

	public static bool FileExists(string filePath){
		return File.Exists (filePath);
	}

    #region privates methods
    /// <summary>
    /// Size of the canonical PCM WAV header that CreateEmpty reserves and WriteHeader later
    /// overwrites.
    /// </summary>
    const int HEADER_SIZE = 44;

    /// <summary>
    /// Creates or truncates the file and writes HEADER_SIZE zero bytes, leaving the position just
    /// after them, where the sample data starts.
    /// </summary>
    private static FileStream CreateEmpty(string filepath)
    {
        FileStream fileStream = new FileStream(filepath, FileMode.Create);
        byte emptyByte = new byte();

        for (int i = 0; i < HEADER_SIZE; i++) //preparing the header
        {
            fileStream.WriteByte(emptyByte);
        }

        return fileStream;
    }

    /// <summary>
    /// Scales each float sample by 32767 and truncates it toward zero into a 16-bit integer, so 0.5
    /// becomes 16383 and -1.0 becomes -32767. Each value is then written as two bytes in the byte
    /// order BitConverter uses on the platform.
    /// </summary>
    private static void ConvertAndWrite(FileStream fileStream, AudioClip clip)
    {

        float[] samples = new float[clip.samples * clip.channels];

        clip.GetData(samples, 0);

        Int16[] intData = new Int16[samples.Length];

        Byte[] bytesData = new Byte[samples.Length * 2];

        int rescaleFactor = 32767; //to convert float to Int16

        bool isAllZero = true;

        int i;
        for (i = 0; i < samples.Length; ++i)
        {
            isAllZero = samples[i] == 0 && isAllZero;

            intData[i] = (short)(samples[i] * rescaleFactor);
            Byte[] byteArr = BitConverter.GetBytes(intData[i]);
            byteArr.CopyTo(bytesData, i * 2);
        }
        if (DEBUG)
        {
            if (isAllZero)
            {
                Debug.LogWarning("All " + i + " samples are 0 !!");
            }
        }
        fileStream.Write(bytesData, 0, bytesData.Length);
    }

    /// <summary>
    /// Overwrites the reserved header from offset 0 with the RIFF, WAVE, fmt and data fields for
    /// uncompressed 16-bit PCM. The RIFF chunk size is the whole file length minus 8, the bytes
    /// taken by the RIFF tag and the size field itself.
    /// </summary>
    private static void WriteHeader(FileStream fileStream, AudioClip clip)
    {

        int hz = clip.frequency;
        int channels = clip.channels;
        int samples = clip.samples;

        fileStream.Seek(0, SeekOrigin.Begin);

        Byte[] riff = System.Text.Encoding.UTF8.GetBytes("RIFF");
        fileStream.Write(riff, 0, 4);

        Byte[] chunkSize = BitConverter.GetBytes(fileStream.Length - 8);
        fileStream.Write(chunkSize, 0, 4);

        Byte[] wave = System.Text.Encoding.UTF8.GetBytes("WAVE");
        fileStream.Write(wave, 0, 4);

        Byte[] fmt = System.Text.Encoding.UTF8.GetBytes("fmt ");
        fileStream.Write(fmt, 0, 4);

        // 16 is the length of the fmt chunk body, and the format code written next is 1, plain
        // PCM.
        Byte[] subChunk1 = BitConverter.GetBytes(16);
        fileStream.Write(subChunk1, 0, 4);

        UInt16 pcmFormat = 1;
        Byte[] audioFormat = BitConverter.GetBytes(pcmFormat);
        fileStream.Write(audioFormat, 0, 2);

        // The channel count is a 4-byte int, but only its first two bytes are written, which hold
        // the low half on a little-endian platform.
        Byte[] numChannels = BitConverter.GetBytes(channels);
        fileStream.Write(numChannels, 0, 2);

        Byte[] sampleRate = BitConverter.GetBytes(hz);
        fileStream.Write(sampleRate, 0, 4);

        Byte[] byteRate = BitConverter.GetBytes(hz * channels * 2); // sampleRate * bytesPerSample*number of channels, here 44100*2*2
        fileStream.Write(byteRate, 0, 4);

        UInt16 blockAlign = (ushort)(channels * 2);
        fileStream.Write(BitConverter.GetBytes(blockAlign), 0, 2);

        UInt16 bps = 16;
        Byte[] bitsPerSample = BitConverter.GetBytes(bps);
        fileStream.Write(bitsPerSample, 0, 2);

        Byte[] datastring = System.Text.Encoding.UTF8.GetBytes("data");
        fileStream.Write(datastring, 0, 4);

        // Data chunk size in bytes: the sample count times the channel count times 2 bytes per
        // sample.
        Byte[] subChunk2 = BitConverter.GetBytes(samples * channels * 2);
        fileStream.Write(subChunk2, 0, 4);

    }
    #endregion
    #endregion
}
