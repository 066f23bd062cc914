// Stand-in for Syncfusion's service registration and license provider: plain C#, written from their callers in src/
using Microsoft.Extensions.DependencyInjection;

namespace Syncfusion.Blazor
{
    public static class SyncfusionBlazorExtensions
    {
        public static IServiceCollection AddSyncfusionBlazor(this IServiceCollection services)
            => services.AddScoped<Popups.SfDialogService>();
    }
}

namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        public static void RegisterLicense(string key) { }
    }
}
