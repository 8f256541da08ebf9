/*
 * Two flags: whether to turn off the attract lights and whether a game is disabling the bill
 * acceptor.
 */
namespace com.telbeno.cabinet.model
{
    public class InputDisabledState
    {
        public bool turnOffAttractLights;
        public bool gameDisablingBillAcceptor;
    }
}
