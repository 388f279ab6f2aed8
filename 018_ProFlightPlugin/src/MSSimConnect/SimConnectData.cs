namespace ProFlightPlugin.MSSimConnect
{
    /// <summary>
    /// One simulator variable read for an event: the event code is also its SimConnect define ID.
    /// </summary>
    internal class SimConnectData
    {
        internal SimConnectData(EventCode eventID, string simEvent, string varStr)
        {
            EventID = eventID;
            VarStr = varStr;
        }

        public EventCode EventID { get; private set; }

        public string VarStr { get; private set; }
    }
}
