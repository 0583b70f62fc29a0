// Stand-in for the native plugins' settings (VoxelBusters.NativePlugins.NPSettings): billing products read from NPSettings.json.
using System;
using System.IO;
using System.Text.Json;

namespace VoxelBusters.NativePlugins
{
    public class BillingSettings
    {
        public BillingProduct[] Products { get; set; }
    }

    public static class NPSettings
    {
        static BillingSettings billing;

        public static BillingSettings Billing => billing ??= Load();

        static BillingSettings Load()
        {
            foreach (string path in new[] { Path.Combine(AppContext.BaseDirectory, "NPSettings.json"), Path.Combine(AppContext.BaseDirectory, "src", "NPSettings.json") })
                if (File.Exists(path)) return JsonSerializer.Deserialize<BillingSettings>(File.ReadAllText(path));
            return new BillingSettings { Products = new BillingProduct[0] };
        }
    }
}
