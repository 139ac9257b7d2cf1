/*
 * Writes .resources output through ResourceWriter. With rememberkeys set, every key written is
 * also stored lower-cased, so the skip-duplicates and blob adds drop any key already written,
 * ignoring case. Without it, no key is tracked and those adds always write. Close passes through
 * to ResourceWriter.Close, which writes out the added resources.
 */
using System;
using System.Collections;
using System.IO;
using System.Resources;

namespace ResourceReaderWriter;

public class ResourcesWriter : BaseResourceWriter
{
    #region Constructor/Destructor

    public ResourcesWriter(Stream stream)
    {
        _Writer = new ResourceWriter(stream);
    }

    public ResourcesWriter(Stream stream, bool rememberkeys)
    {
        _Writer = new ResourceWriter(stream);
        if (rememberkeys)
        {
            _KeysWritten = new Hashtable();
        }
    }

    public ResourcesWriter(string fileName)
    {
        _Writer = new ResourceWriter(fileName);
    }

    public ResourcesWriter(string fileName, bool rememberkeys)
    {
        _Writer = new ResourceWriter(fileName);
        if (rememberkeys)
        {
            _KeysWritten = new Hashtable();
        }
    }

    #endregion

    #region Private Attributes

    private readonly ResourceWriter _Writer;
    private readonly Hashtable _KeysWritten;

    #endregion

    #region Private

    private void AddKey(string key)
    {
        if (_KeysWritten != null)
        {
            try
            {
                // Add throws on a key already present; the exception is ignored, so repeated keys
                // are harmless here.
                _KeysWritten.Add(key.ToLower(), null);
            }
            catch (ArgumentException)
            {
            }
        }
    }

    private bool IsKeyWritten(string key)
    {
        if (_KeysWritten != null)
        {
            return _KeysWritten.Contains(key.ToLower());
        }

        return false;
    }

    #endregion

    #region Overridden from BaseResourceWriter

    public override void AddResource(string key, string data)
    {
        // Plain adds record the key but never check it, so a repeated key still reaches
        // ResourceWriter, which rejects duplicates with ArgumentException.
        AddKey(key);
        _Writer.AddResource(key, data);
    }

    public override void AddResource(string key, object data)
    {
        AddKey(key);
        try
        {
            // This overload swallows ArgumentException, so a rejected entry is dropped without
            // notice, although its key stays recorded.
            _Writer.AddResource(key, data);
        }
        catch (ArgumentException)
        {
        }
    }

    public override void AddBlobResource(string key, string typestring, byte[] serilaizeddata)
    {
        // With no key table, the condition is true at once and every blob is written.
        if (_KeysWritten == null || !IsKeyWritten(key))
        {
            AddKey(key);
            _Writer.AddResourceData(key, typestring, serilaizeddata);
        }
    }

    public override void AddResourceButSkipDuplicates(string key, object data)
    {
        if (_KeysWritten == null || !IsKeyWritten(key))
        {
            AddKey(key);
            _Writer.AddResource(key, data);
        }
    }

    public override void Close()
    {
        _Writer.Close();
    }

    #endregion
}
