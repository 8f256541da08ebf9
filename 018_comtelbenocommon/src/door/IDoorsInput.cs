using com.telbeno.common.hal;
using com.telbeno.common.model;
namespace com.telbeno.common.door
{
    /// <summary>
    /// Each DoorType value has matching open and closed meters in SecureStorageKey.
    /// </summary>
    public interface IDoorsInput : HALInterface
    {
        // Método que retorna true sempre que detectar mudança de estado das portas do gabinete
        bool changedSinceLastCall();

        // Método que indica se a porta específica está aberta, capaz de retornar sempre o estado atual da porta
        bool isOpen(DoorType door);
    }
}
