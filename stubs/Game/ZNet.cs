// Stand-in for the game's network: ZNet hosts a server or connects to one over TCP on an address
// and port given at run time, ZNetPeer is one connection and ZRpc calls named functions on the
// other side with packages. Polled each frame. Plain stand-in: no game protocol.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

public class ZRpc
{
    private readonly TcpClient m_client;
    private readonly NetworkStream m_stream;
    private readonly Dictionary<int, Action<ZRpc, ZPackage>> m_functions = new Dictionary<int, Action<ZRpc, ZPackage>>();
    private readonly MemoryStream m_received = new MemoryStream();

    public ZRpc(TcpClient client)
    {
        m_client = client;
        m_stream = client.GetStream();
    }

    /// <summary>False once the other side has closed the connection.</summary>
    public bool IsConnected() { return m_client.Connected && !(m_client.Client.Poll(0, SelectMode.SelectRead) && m_client.Available == 0); }

    /// <summary>Registers a function the other side can call with one package.</summary>
    public void Register<T>(string name, Action<ZRpc, T> function) where T : ZPackage
    {
        m_functions[name.GetStableHashCode()] = (rpc, pkg) => function(rpc, (T)pkg);
    }

    /// <summary>Calls a function registered on the other side.</summary>
    public void Invoke(string method, params object[] parameters)
    {
        ZPackage frame = new ZPackage();
        frame.Write(method.GetStableHashCode());
        frame.Write(parameters.Length > 0 && parameters[0] is ZPackage pkg ? pkg : new ZPackage());
        byte[] data = frame.GetArray();
        m_stream.Write(BitConverter.GetBytes(data.Length), 0, 4);
        m_stream.Write(data, 0, data.Length);
        m_stream.Flush();
    }

    /// <summary>Reads what has arrived and runs the called functions; unknown calls are dropped.</summary>
    public void Update()
    {
        byte[] buffer = new byte[4096];
        while (m_client.Connected && m_stream.DataAvailable)
        {
            int read = m_stream.Read(buffer, 0, buffer.Length);
            if (read <= 0) break;
            m_received.Seek(0, SeekOrigin.End);
            m_received.Write(buffer, 0, read);
        }
        byte[] all = m_received.ToArray();
        int pos = 0;
        while (all.Length - pos >= 4)
        {
            int length = BitConverter.ToInt32(all, pos);
            if (all.Length - pos - 4 < length) break;
            byte[] data = new byte[length];
            Array.Copy(all, pos + 4, data, 0, length);
            pos += 4 + length;
            ZPackage frame = new ZPackage(data);
            int hash = frame.ReadInt();
            ZPackage argument = frame.ReadPackage();
            if (m_functions.TryGetValue(hash, out Action<ZRpc, ZPackage> function)) function(this, argument);
        }
        m_received.SetLength(0);
        m_received.Write(all, pos, all.Length - pos);
    }

    public void Dispose() { m_client.Close(); }
}

public class ZNetPeer
{
    public ZRpc m_rpc;
    public long m_uid;

    public ZNetPeer(ZRpc rpc, long uid)
    {
        m_rpc = rpc;
        m_uid = uid;
    }
}

public class ZNet : MonoBehaviour
{
    public static ZNet instance;
    private readonly List<ZNetPeer> m_peers = new List<ZNetPeer>();
    private TcpListener m_listener;
    private bool m_isServer;
    private long m_nextUid = 1;

    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        m_listener?.Stop();
        foreach (ZNetPeer peer in m_peers) peer.m_rpc.Dispose();
        m_peers.Clear();
    }

    public bool IsServer() { return m_isServer; }

    public List<ZNetPeer> GetPeers() { return m_peers; }

    /// <summary>Hosts a dedicated server on the port.</summary>
    public void StartServer(int port)
    {
        m_listener = new TcpListener(IPAddress.Any, port);
        m_listener.Start();
        m_isServer = true;
        Debug.Log($"Server listening on port {port}");
    }

    /// <summary>Connects to a server.</summary>
    public void Connect(string host, int port)
    {
        TcpClient client = new TcpClient();
        try
        {
            client.Connect(host, port);
        }
        catch (SocketException e)
        {
            Debug.Log($"Connection to {host}:{port} failed: {e.Message}");
            return;
        }
        Debug.Log($"Connected to {host}:{port}");
        OnNewConnection(new ZNetPeer(new ZRpc(client), m_nextUid++));
    }

    private void Update()
    {
        while (m_listener != null && m_listener.Pending())
        {
            OnNewConnection(new ZNetPeer(new ZRpc(m_listener.AcceptTcpClient()), m_nextUid++));
        }
        foreach (ZNetPeer peer in m_peers.ToArray())
        {
            if (peer.m_rpc.IsConnected()) peer.m_rpc.Update();
            else Disconnect(peer);
        }
    }

    /// <summary>Closes the connection to a peer.</summary>
    public void Disconnect(ZNetPeer peer)
    {
        peer.m_rpc.Dispose();
        m_peers.Remove(peer);
        Debug.Log($"Disconnected, peer {peer.m_uid}");
    }

    private void OnNewConnection(ZNetPeer peer)
    {
        m_peers.Add(peer);
        Debug.Log($"New connection, peer {peer.m_uid}");
    }
}
