/*
 * Enumerations shared by the CT wheel bonus code. WheelType picks how a wheel fills its segments
 * and which popup animations play. PrizeKind decides where the wheel stops and which jackpot
 * animation runs, and its Exit value gets its own stop sound and keeps the wheel overlay on.
 */
namespace CT {
    public enum AnticipationType {
        PAYBOX = 0,
        CONFETTI = 1,
        BASIC = 2,
    }

    public enum CharacterType {
        RED = 0,
        BLUE = 1,
    }

    public enum FeatureType {
        FREE_SPIN = 0,
        WHEEL_BONUS = 1,
    }

    public enum GirlAnimationState {
        IDLE = 0,
        WIN = 1,
        STACK_WIN = 2,
        BONUS = 3,
    }

    public enum PrizeKind {
        NONE = 0,
        CASH_WIN = 1,
        Exit = 2,
        Multiplier = 3,
        Mini = 4,
        Minor = 5,
        Major = 6,
        Grand = 7,
    }

    public enum TigerAnimationState {
        IDLE = 0,
        ROAR = 1,
        HIT = 2,
    }

    public enum TopMessageType {
        NONE = 0,
        FREE = 1,
        WHEEL = 2,
        SPECIAL = 3,
        EXTRA = 4,
    }

    public enum WheelType {
        CASH_VALUES = 0,
        MULTIPLIERS = 1,
        JACKPOTS = 2,
    }
}
