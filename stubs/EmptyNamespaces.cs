// Stand-in for namespaces the scripts import but use nothing from (localization, input, tween paths, analytics, scenes).
namespace LocalizedString
{
    internal class LocalizedStringPlaceholder
    {
    }
}

namespace SmartLocalization
{
    internal class SmartLocalizationPlaceholder
    {
    }
}

namespace CnControls
{
    internal class CnControlsPlaceholder
    {
    }
}

namespace DG.Tweening.Plugins.Core.PathCore
{
    internal class PathCorePlaceholder
    {
    }
}

namespace UnityEngine.Analytics
{
    internal class AnalyticsPlaceholder
    {
    }
}

namespace UnityEngine.SceneManagement
{
    internal class SceneManagementPlaceholder
    {
    }
}
