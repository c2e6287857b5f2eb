/*
 * Integer codes used as the keys of EventManager's listener table. Each value from 0 to 19 is
 * distinct, so listeners for different codes never mix. They are mutable static fields rather than
 * constants, so they can be read anywhere, but they are not compile-time values.
 */
namespace VELVEREN.Event
{
    public class EventCode
    {
        public static int EVENT_START = 0;
        public static int EVENT_CONSOLE = 1;
        public static int EVENT_INVENTORY = 2;
        public static int EVENT_SCENE = 3;
        public static int EVENT_DEBUG = 4;
        public static int EVENT_PROCESS = 5;
        public static int EVENT_TIME = 6;
        public static int EVENT_PROPERTY = 7;
        public static int EVENT_PANEL = 8;

        public static int EVENT_BATTLE = 9;
        public static int EVENT_BATTLE_DEMAGE = 10;
        public static int EVENT_BATTLE_LOG = 11;
        public static int EVENT_BATTLE_BUFF = 12;
        public static int EVENT_BATTLE_STATE = 13;
        public static int EVENT_BATTLE_ACTION = 14;
        public static int EVENT_ATTRIBUTE_CHANGE = 15;
        public static int EVENT_CASINO = 16;
        public static int EVENT_MISSION = 17;
        public static int EVENT_EXPLORE = 18;
        public static int EVENT_USER = 19;
    }

}
