/*
 * Base component for receiving data: Receive runs an overridable pre-hook that may replace the
 * sender and data, stores what it returns, then lets an overridable post-hook decide the result.
 */
using System;
using UnityEngine;

[Serializable]
public abstract class Receiver_Generic : MonoBehaviour
{
    public Sender_Generic data_Sender;

    public Data_Generic data_Received;

    public bool Receive(Sender_Generic sender, Data_Generic data)
    {
        (Sender_Generic newSender, Data_Generic newData) = Before_Receiving(sender, data);
        // The stored sender and data are the values after Before_Receiving, not the raw arguments.
        data_Sender = newSender;
        data_Received = newData;

        return After_Receiving(newSender, newData);
    }
    protected virtual (Sender_Generic, Data_Generic) Before_Receiving(Sender_Generic sender, Data_Generic data)
    {
        return (sender, data);
    }
    protected virtual bool After_Receiving(Sender_Generic sender, Data_Generic data)
    {
        return true;
    }
}
