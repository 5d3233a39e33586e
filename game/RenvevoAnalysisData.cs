/*
 * Serializable analytics event record; role_info and action_result are Hashtables so each event
 * can carry arbitrary key/value details.
 */
using System.Collections;

[System.Serializable]
public class RenvevoAnalysisData
{
    public string dt;
    public string action;
    public string game;
    public string ver;
    public string server;
    public string serverip;
    public string deviceid;
    public string uid;
    public string channel;
    public string roleid;
    public Hashtable role_info;
    public string ua;
    public string action_name;
    public Hashtable action_result;
}
