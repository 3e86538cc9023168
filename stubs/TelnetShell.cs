// Stand-in for the telnet shell of the NETMF Toolbox, which no registry serves.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

public class IntegratedSocket : TcpListener
{
    public IntegratedSocket(string Hostname, int Port) : base(IPAddress.Any, Port) => Start();
}

public class TelnetServer
{
    public StreamWriter Writer;

    /// <summary>
    /// Ignores Flush, unlike the toolbox's Print, which flushes when asked; here the writer that
    /// Serve creates flushes after each write anyway.
    /// </summary>
    public void Print(string Text, bool NoNewLine, bool Flush) => Writer.Write(NoNewLine ? Text : Text + "\r\n");
}

public class ShellCore
{
    public delegate void ConnectionStateChange(ShellCore Shell, string RemoteAddress, DateTime Time);
    public event ConnectionStateChange OnConnected, OnDisconnected;
    public TelnetServer TelnetServer = new();
    public Dictionary<string, Action<ShellCore>> Commands = new();
    public TcpClient Client;
    private IntegratedSocket _socket;
    private StreamReader _reader;

    public ShellCore(IntegratedSocket Socket) => _socket = Socket;

    public string Input(string Prompt)
    {
        TelnetServer.Print(Prompt, true, true);
        return Regex.Replace(_reader.ReadLine() ?? throw new IOException(), "\uFFFD\uFFFD.", "");
    }

    public void Start() => new Thread(Serve).Start();

    private void Serve()
    {
        string remote = "";
        try
        {
            Client = _socket.AcceptTcpClient();
            remote = ((IPEndPoint)Client.Client.RemoteEndPoint).Address.ToString();
            _reader = new StreamReader(Client.GetStream(), Encoding.UTF8, false);
            TelnetServer.Writer = new StreamWriter(Client.GetStream()) { AutoFlush = true };
            OnConnected?.Invoke(this, remote, DateTime.Now);
            while (true)
            {
                if (Commands.TryGetValue(Input("> ").Trim().ToUpper(), out var command))
                    command(this);
            }
        }
        catch
        {
        }
        Client?.Close();
        OnDisconnected?.Invoke(this, remote, DateTime.Now);
    }
}

public class Auth
{
    public delegate bool IsAuthorized(ShellCore Shell, string Username, string Password, string RemoteAddress);
    public event IsAuthorized OnAuthorize;

    public Auth(ShellCore Shell)
    {
        Shell.OnConnected += (shell, remote, time) =>
        {
            while (!OnAuthorize(shell, shell.Input("Username: "), shell.Input("Password: "), remote))
            {
            }
        };
    }
}

public static class ShellCommands
{
    public static void Bind(ShellCore Shell) => Shell.Commands["QUIT"] = shell => shell.Client.Close();
}
