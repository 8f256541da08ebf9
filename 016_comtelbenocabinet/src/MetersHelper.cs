/*
 * Turns cabinet events (vouchers, EFT transfers, accepted bills, bill validator errors, played
 * tickets, printouts and door changes) into updates on the meter store reached through
 * Cabinet.ramManager.Meters. Each method fetches that store afresh and issues a group of meter
 * calls, mostly pairing a call with no amount and a call that adds the amount. No state is kept
 * here, so calls can come in any order, but Meters must be non-null; in RAMManager that holds only
 * after initialize. incrementConsumeTicket also reads the current play from Cabinet.model so that
 * wagers and wins are recorded against one game.
 */
namespace com.telbeno.cabinet {
using com.telbeno.cabinet.io;
using com.telbeno.common.meters;
using com.telbeno.cabinet.compliance;
using com.telbeno.common.model;

using System;


public static class MetersHelper
{

    public static void incrementVoucherMeters(int amount)
    {
        var meterApi = Cabinet.ramManager.Meters;
        meterApi.incrementMeterValue(SecureStorageKey.VOUCHER_PRINTED_COUNT_TOTAL);
        // The same amount goes unchanged into both value meters; nothing checks it, so zero or
        // negative amounts pass straight through.
        meterApi.incrementMeterValue(SecureStorageKey.VOUCHER_PRINTED_VALUE_TOTAL, amount);
        meterApi.incrementMeterValue(SecureStorageKey.TOTAL_TICKET_IN_COUNT_TOTAL);
        meterApi.incrementMeterValue(SecureStorageKey.TOTAL_TICKET_IN_VALUE_TOTAL, amount);
    }

    public static void incrementEFTMeters(int amount)
    {
        var meterApi = Cabinet.ramManager.Meters;
        meterApi.incrementMeterValue(SecureStorageKey.EFT_PAID_TO_HOST_COUNT_TOTAL);
        meterApi.incrementMeterValue(SecureStorageKey.EFT_PAID_TO_HOST_VALUE_TOTAL, amount);
        meterApi.incrementMeterValue(SecureStorageKey.EFT_OUT_COUNT_TOTAL);
        meterApi.incrementMeterValue(SecureStorageKey.EFT_OUT_VALUE_TOTAL, amount);
    }

    public static void decrementEFTMeters(int amount)
    {
        var meterApi = Cabinet.ramManager.Meters;
        // Every call here raises a meter. The inbound direction comes from choosing the
        // PAID_TO_CABINET and EFT_IN keys, not from subtracting.
        meterApi.incrementMeterValue(SecureStorageKey.EFT_PAID_TO_CABINET_COUNT_TOTAL);
        meterApi.incrementMeterValue(SecureStorageKey.EFT_PAID_TO_CABINET_VALUE_TOTAL, amount);
        meterApi.incrementMeterValue(SecureStorageKey.EFT_IN_COUNT_TOTAL);
        meterApi.incrementMeterValue(SecureStorageKey.EFT_IN_VALUE_TOTAL, amount);
    }

    /// <summary>
    /// Classifies bill validator errors for incrementBillValidatorErrors. Any value other than JAM
    /// or REJECTION is handled the same way as GENERIC, because that method ends in a catch-all
    /// else.
    /// </summary>
    public enum BV_ERROR
    {
        JAM, REJECTION, GENERIC
    }

    public static void incrementBillValidatorMeters(int billValue)
    {
        // For each denomination, four keys are chosen: a count and a value meter in the DOLAR_
        // family and a matching pair in the BILL_ family.
        SecureStorageKey billUnit;

        SecureStorageKey specificTotalOfBillsValue;


        SecureStorageKey totalBillCount;
        SecureStorageKey totalBillValue;

        // Only exact matches count. A billValue of 100 selects the _1 keys and 2000 selects the
        // _20 keys. A value such as 150 or 0 reaches the final else and throws before any meter is
        // touched, so there is no partial update.
        if (billValue == 100)
        {
            billUnit = SecureStorageKey.DOLAR_1_COUNT_TOTAL;
            specificTotalOfBillsValue = SecureStorageKey.DOLAR_1_VALUE_TOTAL;
            totalBillCount = SecureStorageKey.BILL_1_COUNT_TOTAL;
            totalBillValue = SecureStorageKey.BILL_1_VALUE_TOTAL;
        }
        else if (billValue == 200)
        {
            billUnit = SecureStorageKey.DOLAR_2_COUNT_TOTAL;
            specificTotalOfBillsValue = SecureStorageKey.DOLAR_2_VALUE_TOTAL;
            totalBillCount = SecureStorageKey.BILL_2_COUNT_TOTAL;
            totalBillValue = SecureStorageKey.BILL_2_VALUE_TOTAL;
        }
        else if (billValue == 500)
        {
            billUnit = SecureStorageKey.DOLAR_5_COUNT_TOTAL;
            specificTotalOfBillsValue = SecureStorageKey.DOLAR_5_VALUE_TOTAL;
            totalBillCount = SecureStorageKey.BILL_5_COUNT_TOTAL;
            totalBillValue = SecureStorageKey.BILL_5_VALUE_TOTAL;
        }
        else if (billValue == 1000)
        {
            billUnit = SecureStorageKey.DOLAR_10_COUNT_TOTAL;
            specificTotalOfBillsValue = SecureStorageKey.DOLAR_10_VALUE_TOTAL;
            totalBillCount = SecureStorageKey.BILL_10_COUNT_TOTAL;
            totalBillValue = SecureStorageKey.BILL_10_VALUE_TOTAL;

        }
        else if (billValue == 2000)
        {
            billUnit = SecureStorageKey.DOLAR_20_COUNT_TOTAL;
            specificTotalOfBillsValue = SecureStorageKey.DOLAR_20_VALUE_TOTAL;
            totalBillCount = SecureStorageKey.BILL_20_COUNT_TOTAL;
            totalBillValue = SecureStorageKey.BILL_20_VALUE_TOTAL;
        }
        else if (billValue == 5000)
        {
            billUnit = SecureStorageKey.DOLAR_50_COUNT_TOTAL;
            specificTotalOfBillsValue = SecureStorageKey.DOLAR_50_VALUE_TOTAL;
            totalBillCount = SecureStorageKey.BILL_50_COUNT_TOTAL;
            totalBillValue = SecureStorageKey.BILL_50_VALUE_TOTAL;
        }
        else if (billValue == 10000)
        {
            billUnit = SecureStorageKey.DOLAR_100_COUNT_TOTAL;
            specificTotalOfBillsValue = SecureStorageKey.DOLAR_100_VALUE_TOTAL;
            totalBillCount = SecureStorageKey.BILL_100_COUNT_TOTAL;
            totalBillValue = SecureStorageKey.BILL_100_VALUE_TOTAL;
        }
        else
        {
            throw new Exception("invalid bill value");
        }

        // After the denomination keys, the same bill also updates the all-bill totals and the bill
        // validator totals. For example, a 500 bill makes four calls with no amount and four calls
        // that add 500.
        var meterApi = Cabinet.ramManager.Meters;
        meterApi.incrementMeterValue(billUnit);
        meterApi.incrementMeterValue(specificTotalOfBillsValue, billValue);
        meterApi.incrementMeterValue(totalBillCount);
        meterApi.incrementMeterValue(totalBillValue, billValue);

        meterApi.incrementMeterValue(SecureStorageKey.TOTAL_BILL_COUNT_TOTAL);
        meterApi.incrementMeterValue(SecureStorageKey.TOTAL_BILL_VALUE_TOTAL, billValue);

        meterApi.incrementMeterValue(SecureStorageKey.TOTAL_BILL_VALIDATOR_COUNT);
        meterApi.incrementMeterValue(SecureStorageKey.TOTAL_BILL_VALIDATOR_VALUE, billValue);


    }


    public static void incrementBillValidatorErrors(BV_ERROR error)
    {

        var meterApi = Cabinet.ramManager.Meters;
        // JAM and REJECTION each raise one BC_ meter and one currency-wide count. Every other
        // value raises the failure pair instead.
        if (error == BV_ERROR.JAM)
        {
            meterApi.incrementMeterValue(SecureStorageKey.BC_BILL_JAM_TOTAL);
            meterApi.incrementMeterValue(SecureStorageKey.TOTAL_JAMMED_CURRENCY_COUNT);
        }
        else if (error == BV_ERROR.REJECTION)
        {
            meterApi.incrementMeterValue(SecureStorageKey.BC_BILL_REJECTED_TOTAL);
            meterApi.incrementMeterValue(SecureStorageKey.TOTAL_REJECTED_CURRENCY_COUNT);
        }
        else
        {
            meterApi.incrementMeterValue(SecureStorageKey.BILL_FAILURE_COUNT_TOTAL);
            meterApi.incrementMeterValue(SecureStorageKey.TOTAL_FAILED_CURRENCY_COUNT);
        }

    }

    public static void incrementConsumeTicket(int betAmount, int wonAmount)
    {


        // The wager meters move on every call, even when betAmount is zero. The win meters further
        // down move only when wonAmount is positive.
        var meterApi = Cabinet.ramManager.Meters;

        meterApi.incrementMeterValue(SecureStorageKey.CABINET_WAGERS_ALL_TYPES_COUNT_PERIOD);
        meterApi.incrementMeterValue(SecureStorageKey.CABINET_WAGERS_ALL_TYPES_VALUE_PERIOD, betAmount);
        meterApi.incrementMeterValue(SecureStorageKey.CABINET_WAGERS_ALL_TYPES_COUNT_TOTAL);
        meterApi.incrementMeterValue(SecureStorageKey.CABINET_WAGERS_ALL_TYPES_VALUE_TOTAL, betAmount);

        // A null currentPlay throws NullReferenceException here, after the four cabinet wager
        // meters have already been raised. game and gameId are the keys for every per-game meter
        // below.
        var game = Cabinet.model.currentPlay.game;
        var gameId = Cabinet.model.currentPlay.gameId;


        meterApi.increaseGameMeter(game, gameId, SecureStorageKey.GAME_WAGERS_COUNT_PERIOD);
        meterApi.increaseGameMeter(game, gameId, SecureStorageKey.GAME_WAGERS_VALUE_PERIOD, betAmount);
        meterApi.increaseGameMeter(game, gameId, SecureStorageKey.GAME_WAGERS_COUNT_TOTAL);
        meterApi.increaseGameMeter(game, gameId, SecureStorageKey.GAME_WAGERS_VALUE_TOTAL, betAmount);

        // This uses setGameMeter rather than increaseGameMeter, so it records the latest betAmount
        // instead of adding to a total.
        meterApi.setGameMeter(game, gameId, SecureStorageKey.GAME_LAST_BET_AMOUNT, betAmount);

        // For example, bet 100 and win 0 updates only the wager meters. Bet 100 and win 250 also
        // makes four cabinet and four per-game win calls, and the value calls among them add 250.
        if (wonAmount > 0)
        {
            meterApi.incrementMeterValue(SecureStorageKey.CABINET_WIN_ALL_TYPES_COUNT_PERIOD);
            meterApi.incrementMeterValue(SecureStorageKey.CABINET_WIN_ALL_TYPES_VALUE_PERIOD, wonAmount);
            meterApi.incrementMeterValue(SecureStorageKey.CABINET_WIN_ALL_TYPES_COUNT_TOTAL);
            meterApi.incrementMeterValue(SecureStorageKey.CABINET_WIN_ALL_TYPES_VALUE_TOTAL, wonAmount);

            meterApi.increaseGameMeter(game, gameId, SecureStorageKey.GAME_WIN_COUNT_PERIOD);
            meterApi.increaseGameMeter(game, gameId, SecureStorageKey.GAME_WIN_VALUE_PERIOD, wonAmount);
            meterApi.increaseGameMeter(game, gameId, SecureStorageKey.GAME_WIN_COUNT_TOTAL);
            meterApi.increaseGameMeter(game, gameId, SecureStorageKey.GAME_WIN_VALUE_TOTAL, wonAmount);
        }
    }

    public static void incrementPrintCount(int value)
    {
        var meterApi = Cabinet.ramManager.Meters;

        // The total and period meters are raised together, and value is added to both value
        // meters.
        meterApi.incrementMeterValue(SecureStorageKey.TOTAL_PRINT_COUNT_TOTAL);
        meterApi.incrementMeterValue(SecureStorageKey.TOTAL_PRINT_COUNT_PERIOD);
        meterApi.incrementMeterValue(SecureStorageKey.TOTAL_PRINT_VALUE_TOTAL, value);

        meterApi.incrementMeterValue(SecureStorageKey.TOTAL_PRINT_VALUE_PERIOD, value);
    }

    public static void incrementPrintErrors()
    {
        var meterApi = Cabinet.ramManager.Meters;
        meterApi.incrementMeterValue(SecureStorageKey.TOTAL_PRINT_FAILURE_COUNT_TOTAL);
        meterApi.incrementMeterValue(SecureStorageKey.TOTAL_PRINT_FAILURE_COUNT_PERIOD);

    }

    public static void incrementDoorsMeter(DoorType door, bool open)
    {
        var meterApi = Cabinet.ramManager.Meters;
        // open selects the OPENED keys and false selects the CLOSED keys. A DoorType outside the
        // four listed cases matches no case and changes no meter.
        if (open)
        {
            switch (door)
            {
                case DoorType.MAIN:
                    meterApi.incrementMeterValue(SecureStorageKey.MAIN_DOOR_OPENED_COUNT_TOTAL  );
                    break;
                case DoorType.BILL_VALIDATOR:
                    meterApi.incrementMeterValue(SecureStorageKey.BILL_VALIDATOR_DOOR_OPENED_COUNT_TOTAL);
                    break;
                case DoorType.LOGIC:
                    meterApi.incrementMeterValue(SecureStorageKey.CPU_DOOR_OPENED_COUNT_TOTAL);
                    break;
                case DoorType.CASH:
                    meterApi.incrementMeterValue(SecureStorageKey.CASH_BOX_DOOR_OPENED_COUNT_TOTAL);
                    break;
            }
        }
        else
        {
            switch (door)
            {
                case DoorType.MAIN:
                    meterApi.incrementMeterValue(SecureStorageKey.MAIN_DOOR_CLOSED_COUNT_TOTAL);
                    break;
                case DoorType.BILL_VALIDATOR:
                    meterApi.incrementMeterValue(SecureStorageKey.BILL_VALIDATOR_DOOR_CLOSED_COUNT_TOTAL);
                    break;
                case DoorType.LOGIC:
                    meterApi.incrementMeterValue(SecureStorageKey.CPU_DOOR_CLOSED_COUNT_TOTAL);
                    break;
                case DoorType.CASH:
                    meterApi.incrementMeterValue(SecureStorageKey.CASH_BOX_DOOR_CLOSED_COUNT_TOTAL);
                    break;
            }
        }
    }
}

}
