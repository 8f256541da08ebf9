/*
 * Holds a bill value plus a random Guid created with each instance.
 */
using System;
using com.telbeno.common.billacceptor;

namespace com.telbeno.common.model
{
    public class BillInfo
    {
        public int value;
        public Guid guid = Guid.NewGuid();
    }
}
