namespace DirectPCI {
    
    /// <summary>
    /// Digital input event carried in dpci_event_struct.de_data.io_event: the port, the pins that
    /// changed and the port's state after the change. Only value fields, as it shares the union with
    /// idevent_struct.
    /// </summary>
    public struct dio_event_struct {
        
        public byte port;
        
        public byte int_mask;
        
        public byte edge_state;
    }
}
