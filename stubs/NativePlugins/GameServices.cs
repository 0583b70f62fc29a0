// Stand-in for the native game services plugin (VoxelBusters.NativePlugins.GameServices): a local player signs in.
using System;

namespace VoxelBusters.NativePlugins
{
    public class AndroidExternalAuthenticationCredentials
    {
        public string ServerAuthCode { get; set; }
    }

    public class ExternalAuthenticationCredentials
    {
        public AndroidExternalAuthenticationCredentials AndroidCredentials { get; set; }
    }

    public class LocalUser
    {
        public bool IsAuthenticated { get; private set; }
        public string Identifier => IsAuthenticated ? Setting("GAME_SERVICES_ID", "local-player") : null;
        public string Name => IsAuthenticated ? Setting("GAME_SERVICES_NAME", "Player") : null;

        static string Setting(string name, string fallback)
        {
            string v = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(v) ? fallback : v;
        }

        public void Authenticate(Action<bool, string> _onCompletion)
        {
            IsAuthenticated = true;
            _onCompletion?.Invoke(true, null);
        }

        public void SignOut(Action<bool, string> _onCompletion)
        {
            IsAuthenticated = false;
            _onCompletion?.Invoke(true, null);
        }

        public override string ToString() => "[LocalUser: Name=" + Name + ", Identifier=" + Identifier + ", IsAuthenticated=" + IsAuthenticated + "]";
    }

    public class GameServices
    {
        public LocalUser LocalUser { get; } = new LocalUser();

        public void LoadExternalAuthenticationCredentials(Action<ExternalAuthenticationCredentials, string> _onCompletion)
            => _onCompletion?.Invoke(null, "External authentication credentials are not available.");
    }
}

namespace VoxelBusters.NativePlugins.Demo
{
    internal static class DemoNamespace { }
}
