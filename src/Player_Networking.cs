/*
 * Opens a UDP connection to the configured server address and port when the scene starts, and
 * writes each step, successful connection, timeout or error message to both the log and an
 * on-screen status label. The connection is closed when the application quits.
 */
using BeardedManStudios.Network;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Player_Networking : MonoBehaviour
{
    public TextMeshProUGUI Status;
    public string Server_Ip;

    public ushort Port;
    // Start is called before the first frame update
    void Start()
    {        
        Debug.Log("Starting to connect");
        Status.text += "Starting to connect";        
        Networking.Connect(Server_Ip, Port, Networking.TransportationProtocolType.UDP);
        // The handlers are looked up by Port, the same key given to Connect, so they attach to the
        // socket that call opened.
        Networking.Sockets[Port].connected += ConnectedToServer;
        Networking.Sockets[Port].connectTimeout += Timeout;
        Networking.Sockets[Port].error += Error;
        


    }

    void Timeout()
    {
        Debug.Log("Timed out");
        Status.text += "\nTimed out";
    }

    void ConnectedToServer()
    {
        Debug.Log("Connection Established");
        Status.text += "\nConnection Established";
    }

    void Error(System.Exception ex)
    {
        Debug.Log(ex.Message);
        Status.text += "\n" + ex.Message;
    }

    void OnApplicationQuit()
    {
        Networking.Disconnect();
    }
}
