// Stand-in for the AntiAddiction.OpenSource real-name SDK: no real-name service here, so a login records the account as a verified adult.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AntiAddiction.OpenSource
{
    public class AntiAddictionConfig
    {
        public bool useSdkRealName, useSdkPaymentLimit, useSdkOnlineTimeLimit, showSwitchAccountButton;

        public class Builder
        {
            private readonly AntiAddictionConfig config = new AntiAddictionConfig();
            public Builder UseSdkRealName(bool on) { config.useSdkRealName = on; return this; }
            public Builder UseSdkPaymentLimit(bool on) { config.useSdkPaymentLimit = on; return this; }
            public Builder UseSdkOnlineTimeLimit(bool on) { config.useSdkOnlineTimeLimit = on; return this; }
            public Builder ShowSwitchAccountButton(bool on) { config.showSwitchAccountButton = on; return this; }
            public AntiAddictionConfig Build() { return config; }
        }
    }

    public static class AntiAddiction
    {
        public const int Adult = 4;
        static readonly Dictionary<string, int> userTypes = new Dictionary<string, int>();
        static Action<int, string> callback;
        public static AntiAddictionConfig Config { get; private set; }

        public static void fuctionConfig(AntiAddictionConfig config) { Config = config; }

        public static void init(Action<int, string> onResult) { callback = onResult; }

        // Records the account as a verified adult and reports "entered the game" (500).
        public static void login(string account, int loginType)
        {
            if (!userTypes.ContainsKey(account)) userTypes[account] = Adult;
            Debug.Log("[real-name] login " + account);
            callback?.Invoke(500, "");
        }

        // 0 for an account that has not logged in.
        public static int getUserType(string account)
        {
            return account != null && userTypes.TryGetValue(account, out int type) ? type : 0;
        }

        // Host side: a test records another user type, or clears all.
        public static void SetUserType(string account, int type) { userTypes[account] = type; }
        public static void Reset() { userTypes.Clear(); callback = null; }
    }
}
