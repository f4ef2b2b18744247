// Stand-in for the game's network objects: ZNetView and its ZDO (the object's synced key/value
// data) and ZPackage (a binary package of values). Plain stand-in, local data only.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class ZDO
{
    private static uint s_nextId = 1;
    public ZDOID m_uid;
    public bool m_persistent = true;
    private readonly Dictionary<int, object> m_values = new Dictionary<int, object>();

    public ZDO()
    {
        m_uid = new ZDOID(1, s_nextId++);
    }

    public void Set(int hash, bool value) { m_values[hash] = value; }
    public void Set(string name, bool value) { Set(name.GetStableHashCode(), value); }
    public void Set(string name, int value) { m_values[name.GetStableHashCode()] = value; }
    public void Set(string name, float value) { m_values[name.GetStableHashCode()] = value; }
    public void Set(string name, Vector3 value) { m_values[name.GetStableHashCode()] = value; }

    public bool GetBool(int hash, bool defaultValue = false) { return m_values.TryGetValue(hash, out object v) && v is bool b ? b : defaultValue; }
    public bool GetBool(string name, bool defaultValue = false) { return GetBool(name.GetStableHashCode(), defaultValue); }
    public int GetInt(string name, int defaultValue = 0) { return m_values.TryGetValue(name.GetStableHashCode(), out object v) && v is int i ? i : defaultValue; }
    public float GetFloat(string name, float defaultValue = 0f) { return m_values.TryGetValue(name.GetStableHashCode(), out object v) && v is float f ? f : defaultValue; }
}

public class ZNetView : MonoBehaviour
{
    private ZDO m_zdo;

    private void Awake()
    {
        m_zdo = new ZDO();
    }

    private void OnDestroy()
    {
        m_zdo = null;
    }

    public bool IsValid() { return m_zdo != null; }

    /// <summary>
    /// Always true in this stub, so every caller acts as the owner; the game's ZNetView reports
    /// ownership from its ZDO, which another peer may hold.
    /// </summary>
    public bool IsOwner() { return true; }

    public ZDO GetZDO() { return m_zdo; }
}

public class ZPackage
{
    private readonly MemoryStream m_stream;
    private readonly BinaryWriter m_writer;
    private readonly BinaryReader m_reader;

    public ZPackage()
    {
        m_stream = new MemoryStream();
        m_writer = new BinaryWriter(m_stream);
        m_reader = new BinaryReader(m_stream);
    }

    public ZPackage(byte[] data) : this()
    {
        m_writer.Write(data);
        m_stream.Position = 0;
    }

    public void Write(int value) { m_writer.Write(value); }
    public void Write(long value) { m_writer.Write(value); }
    public void Write(float value) { m_writer.Write(value); }
    public void Write(bool value) { m_writer.Write(value); }
    public void Write(string value) { m_writer.Write(value ?? ""); }
    public void Write(ZPackage pkg) { byte[] data = pkg.GetArray(); m_writer.Write(data.Length); m_writer.Write(data); }

    public int ReadInt() { return m_reader.ReadInt32(); }
    public long ReadLong() { return m_reader.ReadInt64(); }
    public float ReadSingle() { return m_reader.ReadSingle(); }
    public bool ReadBool() { return m_reader.ReadBoolean(); }
    public string ReadString() { return m_reader.ReadString(); }
    public ZPackage ReadPackage() { return new ZPackage(m_reader.ReadBytes(m_reader.ReadInt32())); }

    public byte[] GetArray() { m_writer.Flush(); return m_stream.ToArray(); }

}
