/*
 * Holds an id, name, URL, port and numeric status describing a server.
 */
using UnityEngine;

public class ServerInfoData
{
    public int id;
    public string name;
    public string url;
    public int port;
    public int status;
}
