/*
 * Portuguese text for errors, statuses and screen labels, held as constants, plus one helper that
 * capitalizes text. Many names match those in ErrorConst, but some texts differ in content as well
 * as language. Some names exist only here, such as the log upload, quarter, drop, hardware,
 * enrollment and connection messages. A nested class groups the texts for enrollment data checks.
 */
using System;

namespace com.telbeno.cabinet.network
{
    public class ErrorMessages
    {
        public const string CANNOT_CONNECT_TO_DB = "Sem conexão com o banco de dados";

        public const string UNSPECIFIED_DB_ERROR = "Erro de banco de dados";

        public const string UNKNOWN_ERROR = "Erro desconhecido";

        public const string LOCATION_NOT_FOUND = "Local não encontrado";

        public const string LOCATION_INACTIVE = "Local inativo";

        public const string LOCATION_NOT_OPEN = "Local fechado";

        public const string LOCATION_OPEN = "Local já aberto";

        public const string ORGANIZATION_NOT_FOUND = "Organização não encontrada";

        public const string TOO_MANY_CONNECTIONS_PER_SECOND = "Muitas conexões por segundo";

        public const string NOT_SUPPORTED = "Não suportado.";

        public const string PIX_OPERATION_FAILED = "Operação de pix fahou";

        public const string NOT_FOUND = "Não encontrado.";

        public const string INVALID_DATA = "Dado inválido.";

        public const string INVALID_VERSION = "Versão inválida.";

        public const string INVALID_AGENT_VERSION = "Versão do agente inválida.";

        public const string INVALID_FILE_FORMAT = "Formato de arquivo inválido.";

        public const string IN_USE = "Registro em uso por outro registro ativo.";

        /// <summary>
        /// As in ErrorConst, %s is not a .NET format item, so string.Format leaves it as written.
        /// </summary>
        public const string DEVICE_BLOCKED = "Dispositivo %s bloqueado";

        /// <summary>
        /// Unlike its namesake in ErrorConst, this text has no portal instruction, so
        /// ErrorConst.DEVICE_INACTIVE_CHECK is not a substring of it.
        /// </summary>
        public const string DEVICE_INACTIVE = "Dispositivo %s está inativo";

        public const string DEVICE_NOT_ENROLLED = "Dispositivo não registrado";

        public const string DEVICE_DISABLED = "Dispositivo desabilitado";

        public const string INVALID_LOGIN = "Credenciais inválidas.";

        public const string INVALID_PERMISSIONS = "Permissão inválida.";

        public const string UNAUTHORIZED = "Não autorizado. Por favor reconecte.";

        public const string NOT_LOGGED_IN = "Usuário não logado";

        public const string INCORRECT_USER_NAME_OR_PASSWORD = "Usuário ou senha inválidos";

        public const string TOURNAMENT_INVALID_CARD_COUNT = "Número de cartões inválido.";

        /// <summary>
        /// %d likewise needs a text replacement to be filled.
        /// </summary>
        public const string TOURNAMENT_INVALID_CARD = "Cartão inválido. (%d)";

        public const string TOURNAMENT_USER_ID_INVALID = "Nome de usuário do torneio invalido.";

        public const string TOURNAMENT_USER_ID_IN_USE = "Nome de usuário do torneio já está em uso.";

        public const string TOURNAMENT_SESSION_NOT_FOUND = "Sessão não encontrada para o torneio.";

        public const string TOURNAMENT_NOT_FOUND = "Torneio não encontrado.";

        public const string TOURNAMENT_NOT_ENROLLING = "Torneio não está aberto para cadastro.";

        public const string TOURNAMENT_NOT_STARTED = "Torneio não iniciado.";

        public const string TOURNAMENT_NOT_PLAYING = "Torneio não está acontecendo.";

        public const string TOURNAMENT_NOT_ENROLLING_OR_PLAYING =
            "Torneio não aberto para inscrição ou atualmente em andamento.";

        public const string TOURNAMENT_COMPLETED = "Torneio finalizado.";

        public const string TOURNAMENT_CANCELLED = "Torneio cancelado.";

        public const string NO_TOURNAMENT_ENROLLED = "Nenhum torneio inscrito.";

        public const string NO_TOURNAMENT_ENROLLED_OR_PLAYING = "Nenhum torneio inscrito ou sendo disputado.";

        public const string TOURNAMENT_FORFEITED = "Torneio confiscado.";

        public const string TOURNAMENT_DEF_NOT_FOUND = "Definição do torneio de bingo não encontrado.";

        public const string TOURNAMENT_ACCOUNTING_ALREADY_SENT = "Contabilidade do torneio já enviada.";

        public const string TOO_MANY_CARDS = "Não é possível comprar tantos cartões.";

        public const string TOO_FEW_CARDS = "Não é possível comprar estas poucas cartas.";

        public const string TOURNAMENT_PLAYER_EMAIL_MISSING = "Email do jogador não encontrado.";

        public const string TOURNAMENT_PLAYER_PHONE_MISSING = "Número de telefone do jogador não encontrado.";

        public const string SESSION_LOCKED = "Sessão já bloqueada.";

        public const string INVALID_STATUS = "Estado inválido.";

        public const string FILE_SAVE_ERROR = "Não foi possivel salvar o arquivo.";

        public const string REPLICATION_ERROR = "Erro de replicação.";

        /// <summary>
        /// NO_ERROR equals the "ok" in ErrorConst, but ERROR here is "erro", so the two ERROR
        /// constants are not equal strings.
        /// </summary>
        public const string NO_ERROR = "ok";

        public const string ERROR = "erro";

        /// <summary>
        /// The three log upload texts are all capitals. The error text ends with a colon and no
        /// space, so any detail appended to it follows directly.
        /// </summary>
        public const string LOGS_UPLOAD_STARTED = "UPLOAD DE LOGS INICIADO";

        public const string LOGS_UPLOAD_ERROR = "UPLOAD DE LOGS FALHOU:";

        public const string LOGS_UPLOAD_FINISHED = "UPLOAD DE LOGS FINALIZADO";

        public const string CAUGHT = "Exceção capturada";

        public const string QUARTER_NOT_OPEN = "Trimestre não aberto";

        public const string QUARTER_OPEN = "Trimestre já está aberto";

        public const string DROP_NOT_OPEN = "Sangria não aberta";

        public const string DROP_NOT_STARTED = "Sangria não iniciada";

        public const string ALREADY_PROCESSED = "Transação já foi processada";

        public const string MAX_BILL_CREDIT_LIMIT = "A nota inserida excedeu o limite máximo de creditos.";

        public const string COULD_NOT_GET_BARCODE = "Não foi possível gerar o código de barras";

        public const string AFTER_HOURS = "Fora de horario comercial";

        public const string GAME_WAITING = "Jogo esperando por um novo sorteio.";

        /// <summary>
        /// The leading space is part of the value.
        /// </summary>
        public const string GAME_NOT_OPEN = " Jogo não está aberto.";

        public const string INSUFFICIENT_CREDITS = "Saldo insuficiente, por favor adicione mais creditos.";

        public const string PRIZE_NOT_AVAILABLE = "Prêmio não disponível.";

        public const string PLAYER_SESSION_LOCKED = "Sessão do jogador bloqueada.";

        /// <summary>
        /// As in ErrorConst, the two trailing spaces are part of the value.
        /// </summary>
        public const string NEW_PASSWORD_DOES_NOT_MEET_REQUIREMENTS = "A nova senha não atende aos requisitos.  ";

        public const string USER_DOES_NOT_HAVE_PERMISSION_TO_ACCESS = "Usuário não tem permissão para acessar";

        public const string USER_NOT_FOUND = "Usuário não encontrado.";

        public const string USER_DOES_NOT_HAVE_PERMISSION_TO_PERFORM_THIS_ACTION =
            "Usuário não tem permissão para realizar esta ação.";

        public const string VOUCHER_EXPIRED = "Voucher expirado.";

        public const string VOUCHER_ALREADY_PAID = "Voucher já foi pago.";

        public const string VOUCHER_NOT_FOUND = "Voucher não encontrado.";

        public const string VOUCHER_PAYMENT_IN_PROCESS_ON_ANOTHER_TERMINAL =
            "Pagamento do voucher em andamento em outro terminal.";

        public const string VOUCHER_NOT_IN_CORRECT_STATE = "Voucher em estado inválido.";

        public const string VOUCHER_IN_DISABLED = "Inserção de voucher desabilitada.";

        public const string HARDWARE_INITIALIZATION_FAILED = "Falha na inicialização do hardware";

        public const string OFFLINE_CASHOUT = "Saque offline";

        public const string OFFLINE_CASHOUT_SUCCEEDED = "Saque offline realizado com sucesso";

        public const string BARCODE = "CÓDIGO DE BARRAS";

        public const string CREDITS = "Créditos";

        public const string PERSISTENT_MEMORY_NOT_COMPLIANT = "Memória corrompida.";

        public const string HARDWARE_INITIALIZATION_UNEXPECTED_ERROR =
            "Erro inesperado durante a inicialização dos periféricos";

        public const string DEVICES_WITH_ERROR = "Dispositivos com erro";

        public const string INVALID_URL = "Endereço inválido";

        public const string URL_DID_NOT_RESPOND = "Sem resposta do servidor";

        /// <summary>
        /// Unlike DEVICE_BLOCKED, this text has no placeholder; it simply ends with the word for
        /// status.
        /// </summary>
        public const string URL_FAILED_WITH_STATUS = "Requisição falhou com status";

        /// <summary>
        /// ENROLL, DISCOVERY and PLEASE_WAIT are written in capitals, unlike the messages around
        /// them.
        /// </summary>
        public const string ENROLL = "REGISTRAR";

        public const string DISCOVERY = "DESCOBRIR";

        public const string PLEASE_WAIT = "POR FAVOR AGUARDE";

        public const string SERVER_NOT_REACHABLE = "Server não encontrado";

        /// <summary>
        /// These three enrollment refusals share the prefix "Não foi possivel registrar, ".
        /// </summary>
        public const string DEVICE_ENROLL_EXISTING_SERIAL = "Não foi possivel registrar, número serial já existente";

        public const string DEVICE_ENROLL_EXISTING_ALIAS = "Não foi possivel registrar, alias já existente";

        public const string DEVICE_ALREADY_ENROLLED_AS_ALIAS =
            "Não foi possivel registrar, dispositivo já registrado com este alias";

        public const string PROBLEM_COMMUNICATING_WITH_SERVER = "Problema de comunicação com o server";

        public const string CONFIRMING = "Confirmando";

        public const string PRINTING = "Imprimindo";

        /// <summary>
        /// The \n puts the text on two lines, and the value ends with a label followed by a space,
        /// so whatever is appended reads as the device ID.
        /// </summary>
        public const string WAITING_EXTERNAL_ACTIVATION = "Aguardando ativação externa\nID do dispositivo: ";

        public const string SERVER_UNAVAILABLE = "Servidor Indisponível.";

        /// <summary>
        /// The \n splits the text over two lines.
        /// </summary>
        public const string PIX_SYNC_ERROR_MESSAGE = "FALHA DE COMUNICAÇÃO.\nCHAME UM OPERADOR.";

        public const string TERMINAL_ON_HOLD = "Dispositivo aguardando";

        public const string UPDATING_SERVER_INFO = "Atualizando informações do servidor";

        public const string INITIALIZING_HAL = "Inicializando os periféricos";

        public const string CONNECTING_TO_SERVER = "Conetando ao servidor";

        /// <summary>
        /// Uppercases only the first UTF-16 char, using the current culture, and keeps the rest
        /// unchanged. "sangria" gives "Sangria", and "a" gives "A" because Substring(1) is empty.
        /// "éRRO" gives "ÉRRO", and "1abc" comes back unchanged because a digit has no uppercase
        /// form.
        /// </summary>
        public static string CapitalizeFirstLetter(string input)
        {
            if (string.IsNullOrEmpty(input))
                return input; // Return the string as is if it's null or empty

            char firstChar = char.ToUpper(input[0]);
            string remainingChars = input.Substring(1); // Get the rest of the string

            return firstChar + remainingChars;
        }

        /// <summary>
        /// Accessed as ErrorMessages.InvalidaDataConst. Its DEVICE_ALREADY_ENROLLED_AS_ALIAS lacks
        /// the prefix "Não foi possivel registrar, " that the outer constant of the same name has,
        /// so the two are distinct values.
        /// </summary>
        public class InvalidaDataConst
        {
            public const string ALIAS_ALREADY_IN_USE = "Alias já em uso.";

            public const string DEVICE_ALREADY_ENROLLED_AS_ALIAS = "Dispositivo já registrado com este alias";

            public const string DEVICE_ALREADY_ENROLLED = "Dispositivo já cadastrado.";

            public const string ALIAS_MISSING = "Alias em branco.";

            public const string SERIAL_NUMBER_MISSING = "Número serial não encontrado";

            public const string METERS_MISSING = "Contadores não encontrados";

            public const string AUTO_ENROLL_NOT_ALLOWED = "Cadastramento automático não permitido";
        }
    }
}
