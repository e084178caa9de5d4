// Stand-in for MudBlazor 6's IResizeService, which MudBlazor 7 no longer has: it hands on to
// MudBlazor's IBrowserViewportService.
using System.Threading.Tasks;

namespace MudBlazor.Services
{
    public interface IResizeService
    {
        Task<BrowserWindowSize> GetBrowserWindowSize();
    }

    public class ResizeService : IResizeService
    {
        private readonly IBrowserViewportService viewport;

        public ResizeService(IBrowserViewportService viewport) => this.viewport = viewport;

        public Task<BrowserWindowSize> GetBrowserWindowSize() => viewport.GetCurrentBrowserWindowSizeAsync();
    }
}
