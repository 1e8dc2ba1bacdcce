/*
 * Lists the four sides, left, top, right and bottom, that a connector can face.
 */
namespace Welnovel.Panel.Scheduler.UI.UserControls
  {
  enum ConnectorOrientation
    {
    Left,
    Top,
    Right,
    Bottom
    }
  }
