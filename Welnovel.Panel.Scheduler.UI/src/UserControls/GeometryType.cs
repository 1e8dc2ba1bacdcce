/*
 * Two geometry kinds: a Bezier curve or a polyline.
 */
namespace Welnovel.Panel.Scheduler.UI.UserControls
  {
  enum GeometryType
    {
    Bezier,
    PolyLine
    }
  }
