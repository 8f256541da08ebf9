using com.telbeno.common.hal;
using com.telbeno.common.model;

namespace com.telbeno.common.button
{
    /// <summary>
    /// The three isPressed overloads query a button by free-form name, by fixed ButtonEnum
    /// identifier, or by logical ButtonAction.
    /// </summary>
    public interface IButtonInput : HALInterface
    {
        /**
         * Verifica a situação do botão.
         * @param name Nome do botão a ser verificado
         * @return true se o botão está pressionado ou false caso contrário
         */
        bool isPressed(string name);

        /**
         * Verifica a situação do botão.
         * @param name Nome do botão a ser verificado
         * @return true se o botão está pressionado ou false caso contrário
         */
        bool isPressed(ButtonEnum name);


        /**
         * Verifica a situação do botão.
         * @param name Nome do botão a ser verificado
         * @return true se o botão está pressionado ou false caso contrário
         */
        bool isPressed(ButtonAction name);


        /**
         * Função que verifica quantos botões existem no hardware.
         * @return Numero de botões existentes no hardware (0 caso não exista)
         */
        int getButtonCount();


        /**
         * Lista com todosos nomes dos botões existentes no hardware
         * @return Lista com todos os nomes dos botões
         */
        ButtonInfo[] buttonList();


        /**
         * Aciona o display para colocar um botão como "aceso" (por exemplo, um DoubleUp que indica quando apostar dobro).
         * @param name Nome do botão a ser verificado
         * @param value Ligar ou desligar o botão (true ligado e false é desligdo)
         */
        void buttonLight(ButtonAction action, bool value);
        /// <summary>
        /// Lights a button by its ButtonEnum identifier; the overload above addresses it by
        /// ButtonAction instead.
        /// </summary>
        void buttonLight(ButtonEnum name, bool value);
    }
}
