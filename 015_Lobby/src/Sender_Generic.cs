/*
 * A receiver that can also send. Send lets Before_Sending replace the data and receiver list, then
 * delivers to each receiver in order with itself as sender, records the data, and returns
 * After_Sending's result.
 */
using System;
using UnityEngine;

[Serializable]
public class Sender_Generic : Receiver_Generic
{
    [Space(16)] public Receiver_Generic[] receivers;

    public Data_Generic data_Sent;

    /// <summary>
    /// Uses the passed array, not the receivers field. Each Receive's return value is ignored.
    /// </summary>
    public bool Send(Data_Generic data,Receiver_Generic[] receivers)
    {
        (Data_Generic newData, Receiver_Generic[] newReceivers) = Before_Sending(data,receivers);

        var length = newReceivers.Length;
        for (int i = 0; i < length; i++)
        {
            newReceivers[i].Receive(this, newData);
        }

        // Set only after every receiver has been called.
        data_Sent = newData;

        return After_Sending(newData, newReceivers);
    }
    protected virtual (Data_Generic, Receiver_Generic[]) Before_Sending(Data_Generic data, Receiver_Generic[] receivers)
    {
        return (data, receivers);
    }
    protected virtual bool After_Sending(Data_Generic data, Receiver_Generic[] receivers)
    {
        return true;
    }
}
