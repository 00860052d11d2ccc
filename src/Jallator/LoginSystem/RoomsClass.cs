/*
 * Plain data holders with public fields and no behaviour: RoomsActivity records one attendee's
 * entry to and exit from a room, and RoomsClass describes a room with its owner, host, permission,
 * keywords and three thumbnails with their types.
 */
using UnityEngine;
using System;

namespace Jallator.LoginSystem
{
    public class RoomsActivity
    {
        public int AttendeeID;
        public int RoomID;
        public DateTime TimeEntered;
        public DateTime TimeExit;

        public int ID;
        public int HostID;
        public string RoomFullID;
        public string NickNameThen;
        public string RoomNameThen;



    }

    /// <summary>
    /// The attribute lets Unity's serializer save these public fields and show them in the
    /// inspector.
    /// </summary>
    [System.Serializable]
    public class RoomsClass : System.Object
    {
        public int ID;
        public string RoomName;
        public string RoomFiles;
        public int RoomOwnerUserID;
        public string Keywords;
        public int HostID;
        public string hostName;
        public string Permission;
    public string BaseRoom;
        public int PageNumber;
        public string thumb1;
        public string thumb2;
        public string thumb3;

        public int thumb1type;
        public int thumb2type;
        public int thumb3type;
        
    }
}
