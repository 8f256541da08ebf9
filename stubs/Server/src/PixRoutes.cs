// Stands in for the Pix payment service behind the terminal's server: a deposit shows a QR code and is credited once the payer pays (Pay, or GET /standin/pix/pay), a pay-out sends the whole credit, a played ticket is charged its wager and credited its prize, and the keep-alive reports the balance.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandInServer
{
    /// <summary>
    /// The Pix routes, on the credit of CabinetRoutes. Replies carry the Pix service's answer as a
    /// JSON text in "body", as the cabinet reads it.
    /// </summary>
    public class PixRoutes
    {
        private readonly CabinetRoutes cabinet;
        private readonly LobbyRoutes lobby;
        private readonly object sync = new object();
        private int nextTransaction = 1;
        private string transaction;
        private int depositAmount;
        private bool paid;
        private bool credited;

        /// <summary>The amounts paid out, in order.</summary>
        public readonly List<int> PaidOut = new List<int>();

        public PixRoutes(Server server, CabinetRoutes cabinet, LobbyRoutes lobby)
        {
            this.cabinet = cabinet;
            this.lobby = lobby;
            server.Route("/pix/pix_in/", PixIn);
            server.Route("/pix/consume_ticket/", ConsumeTicket);
            server.Route("/pix/pix_out/", PixOut);
            server.Route("/pix/keep_alive/", call => Answer(new { status = "ativo", balance = cabinet.Credit.ToString(), keepinterval = 5000 }));
            server.Route("/standin/pix/pay", call => { Pay(); return Reply.Json(new { status = "ok" }); });
        }

        /// <summary>The payer pays the deposit shown.</summary>
        public void Pay()
        {
            lock (sync)
                paid = transaction != null;
        }

        /// <summary>pix_in path: comm_token/pix_token/amount/status/validation; status 0 starts a deposit, 1 asks for it, 2 cancels it.</summary>
        private Reply PixIn(Call call)
        {
            string[] parts = call.Rest.Split('/');
            int amount = int.Parse(parts[2]);
            lock (sync)
            {
                string status;
                string message;
                switch (parts[3])
                {
                    case "0":
                        transaction = "T" + nextTransaction++;
                        depositAmount = amount;
                        paid = credited = false;
                        status = "pending";
                        message = "Aguardando pagamento";
                        break;
                    case "2":
                        status = paid ? "paid" : "cancel";
                        message = paid ? "Pagamento recebido" : "Cancelado";
                        break;
                    default:
                        status = paid ? "paid" : "pending";
                        message = paid ? "Pagamento recebido" : "Aguardando pagamento";
                        break;
                }
                if (paid && !credited)
                {
                    cabinet.Credit += depositAmount;
                    credited = true;
                }
                if (status == "cancel")
                    transaction = null;
                var item = new
                {
                    error = 0,
                    transID = transaction,
                    msg_line = new Dictionary<string, string> { { "1", "Pix de " + depositAmount } },
                    payLink = "pix://standin/pay/" + transaction,
                    qrcodelink = "pix://standin/pay/" + transaction,
                    timeout = 120000,
                    interval = 500,
                    paystatus = status,
                    message,
                    balance = cabinet.Credit,
                };
                return Reply.Json(new
                {
                    status = "ok",
                    cash = cabinet.Credit,
                    session = new { cash = cabinet.Credit, token = "player-pix" },
                    pixResponse = new { status = "ok", body = JsonConvert.SerializeObject(new { status = "ok", answer = new[] { item } }) },
                });
            }
        }

        /// <summary>pix_out path: comm_token/pix_token/amount/validation; the whole credit is paid out.</summary>
        private Reply PixOut(Call call)
        {
            lock (sync)
            {
                int value = cabinet.Credit;
                cabinet.Credit = 0;
                PaidOut.Add(value);
                string details = JsonConvert.SerializeObject(new { paystatus = "processed", balance = 0, value = value.ToString(), transID = "T" + nextTransaction++, payInfo = "pix://standin/paid/" + value, message = "Pix enviado" });
                return Reply.Json(new
                {
                    status = "ok",
                    cash = 0,
                    pixResponse = new { status = "ok", body = JsonConvert.SerializeObject(new { status = "ok", message = details }) },
                });
            }
        }

        /// <summary>consume_ticket path: comm_token/pix_token/form/player_session_token/gamecod/validacao/transactionId; the next ticket of the deck is played for the form's wager, its "ticket.total_prize" is won; the ticket is dealt with its id.</summary>
        private Reply ConsumeTicket(Call call)
        {
            string form = call.Rest.Split('/')[2];
            int wager = lobby.WagerOf(form);
            lock (sync)
            lock (lobby.Deck)
            {
                if (cabinet.Credit < wager)
                    return Reply.Json(new { status = "error", message = "not enough credits" });
                if (lobby.Deck.Count == 0)
                    return Reply.Json(new { status = "error", message = "no tickets left" });
                JObject ticket = lobby.Deck.Dequeue();
                int before = cabinet.Credit;
                cabinet.Credit = before - wager + ((int?)ticket.SelectToken("ticket.total_prize") ?? 0);
                int id = nextTransaction++;
                // The ticket dealt carries its id, as the cabinet reads it (ticket.id).
                if (ticket["ticket"] == null)
                    ticket["ticket"] = new JObject();
                ticket["ticket"]["id"] = id;
                return Reply.Json(new
                {
                    status = "ok",
                    serial = 1,
                    form,
                    balance = new[] { before, before - wager, cabinet.Credit },
                    ticket_id = id,
                    ticket,
                    pixResponse = new { status = "ok", body = JsonConvert.SerializeObject(new { error = 0, message = "", ticketid = id.ToString(), balance = cabinet.Credit }) },
                });
            }
        }

        private static Reply Answer(object body)
        {
            return Reply.Json(new { status = "ok", pixResponse = new { status = "ok", body = JsonConvert.SerializeObject(body) } });
        }
    }
}
