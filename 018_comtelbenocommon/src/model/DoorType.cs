/*
 * Cabinet doors that IDoorsInput.isOpen can report, numbered in declaration order.
 */
namespace com.telbeno.common.model
{
    public enum DoorType
    {
        BELLY, CASHBOX, LOGIC, MAIN, BILL_VALIDATOR, CASH
    }
}
