/*
 * Models a consume-ticket reply and derives from it the game-play result and summary objects.
 * After Newtonsoft fills PixConsumeTicketResultsAnswer, its deserialization hook builds a
 * GamePlayResultsAnswer from the serial, form, ticket id, ticket JSON and balance. The site,
 * instance, deck, game-ticket and jackpot fields are set to zero. A GamePlaySummary can then be
 * built from that result by copying the same fields and reading the ticket id out of the nested
 * ticket JSON.
 */
using System;
using System.Text.Json.Serialization;
using com.telbeno.common.log;
using com.telbeno.common.network;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using logger = com.telbeno.common.log.Log.Logger;

namespace com.telbeno.cabinet.network {
	public class PixConsumeTicketResultsAnswer : Response
	{
		[JsonProperty("serial")]
		public int Serial { get; set; }

		[JsonProperty("form")]
		public string FormId { get; set; }

		[JsonProperty("balance")]
		public int[] Balance { get; set; }

		[JsonProperty("ticket_id")]
		public int TicketID { get; set; }

		[JsonProperty("ticket")]
		public JObject Ticket { get; set; }

		[JsonProperty("pixResponse")]
		public PixResponse PixResponseAnswer { get; set; }

		public GamePlayResultsAnswer GamePlayResultsAnswer { get; set; }

		/// <summary>
		/// Runs after JSON population, so Serial, FormId, Ticket and Balance already hold parsed
		/// values, and the base hook runs first. Any exception is logged and swallowed, which can
		/// leave GamePlayResultsAnswer null or partly filled rather than failing the whole reply.
		/// </summary>
		protected override void OnDeserializedInternal(System.Runtime.Serialization.StreamingContext context)
		{
			base.OnDeserializedInternal(context);
			
			try
			{
				GamePlayResultsAnswer = new GamePlayResultsAnswer();
				GamePlayResultsAnswer.ticket = Ticket;
				GamePlayResultsAnswer.id_site = 0;
				GamePlayResultsAnswer.id_game_instance = 0;
				GamePlayResultsAnswer.id_game_deck = 0;
				GamePlayResultsAnswer.id_game_ticket = 0;
				GamePlayResultsAnswer.game_id = FormId;
				// Serial becomes a decimal string, so 42 gives "42", and TicketID goes into
				// sample_id. Balance is an array assigned by reference, so both objects share it.
				GamePlayResultsAnswer.ticket_serial = Serial.ToString();
				GamePlayResultsAnswer.sample_id = TicketID;
				GamePlayResultsAnswer.print_jackpot_ticket  = 0;
				GamePlayResultsAnswer.balance = Balance;
			}
			catch (Exception e)
			{
				logger.EXCEPTION(LogCategory.CABINET_NETWORK, e, "FAILED GENERATING GamePlayResultsAnswer");
			}
		}

		public class PixResponse : Response
		{
			public BodyData Body { get; set; }

			protected override void DeserializeBody()
			{
				// Parses BodyJson from the Response base into BodyData.
				Body = JsonConvert.DeserializeObject<BodyData>(BodyJson);
			}
			
			public class BodyData
			{
				[JsonProperty("error")]
				public int Error { get; set; }
				
				[JsonProperty("message")]
				public string Message { get; set; } = string.Empty;

				[JsonProperty("ticketid")]
				public string TicketID { get; set; }

				[JsonProperty("balance")]
				public int Balance { get; set; }
			}
		}
	}

    public class GamePlayResultsAnswer 
    {
	    public JToken ticket;
        public int id_site;

        public int id_game_instance;
        public int id_game_deck;
        public int id_game_ticket;
        public string game_id;
        public int sample_id;
        public int print_jackpot_ticket;
        public string ticket_serial;
        [System.Text.Json.Serialization.JsonIgnore]
        public bool Jackpot => print_jackpot_ticket != 0;
        /// <summary>
        /// Three slots, matching the three balanceFieds values 0, 1 and 2.
        /// </summary>
        public int[] balance { get; set; } = new int[3];

        public enum balanceFieds{
	        PRIOR_TO_PLAY,
	        MIDDLE_OF_PLAY,
	        FINAL
        }
    }

    public class GamePlaySummary
    {
	    public int id_site;
	    public int id_game_instance;
	    public int id_game_deck;
	    public int id_game_ticket;
	    public string game_id;
	    public string ticket_serial;
	    public int sample_id;
	    public int ticket_id;
	    public int print_jackpot_ticket;
	    public int[] balance = new int[3];
	    
	    public GamePlaySummary () { }
	    
	    /// <summary>
	    /// Copies every id, the serial, sample id and jackpot flag, plus the balance reference,
	    /// from the result. It then reads ticket_id from ticket["ticket"]["id"]; the ticket JSON
	    /// must contain that nested id, or the lookup or the int cast throws.
	    /// </summary>
	    public GamePlaySummary (GamePlayResultsAnswer pixConsumeTicketResultsAnswer)
	    {
		    id_site = pixConsumeTicketResultsAnswer.id_site;

		    id_game_instance = pixConsumeTicketResultsAnswer.id_game_instance;
		    id_game_deck = pixConsumeTicketResultsAnswer.id_game_deck;
		    id_game_ticket = pixConsumeTicketResultsAnswer.id_game_ticket;
		    game_id = pixConsumeTicketResultsAnswer.game_id;
		    ticket_serial = pixConsumeTicketResultsAnswer.ticket_serial;
		    sample_id = pixConsumeTicketResultsAnswer.sample_id;
		    print_jackpot_ticket = pixConsumeTicketResultsAnswer.print_jackpot_ticket;
			balance = pixConsumeTicketResultsAnswer.balance;
		    
		    ticket_id = (int)pixConsumeTicketResultsAnswer.ticket["ticket"]["id"];
	    }

	    /// <summary>
	    /// True for any non-zero print_jackpot_ticket, so summaries built from consume-ticket
	    /// replies give false. Excluded from System.Text.Json output.
	    /// </summary>
	    [System.Text.Json.Serialization.JsonIgnore] public bool Jackpot => print_jackpot_ticket != 0;
    }
}
