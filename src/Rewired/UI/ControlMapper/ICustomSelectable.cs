/*
 * Declares what a selectable control must expose: a separate highlighted look while disabled,
 * automatic-navigation toggles for each direction, and a cancel event alongside ICancelHandler's
 * OnCancel callback.
 */
using Rewired;
using Rewired.Data;
using Rewired.Integration.UnityUI;
using Rewired.UI;
using Rewired.UI.ControlMapper;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Rewired.UI.ControlMapper
{
  public interface ICustomSelectable
    : ICancelHandler
  {
    Sprite disabledHighlightedSprite { get; set; }
    Color disabledHighlightedColor { get; set; }
    string disabledHighlightedTrigger { get; set; }
    bool autoNavUp { get; set; }
    bool autoNavDown { get; set; }
    bool autoNavLeft { get; set; }
    bool autoNavRight { get; set; }
    event UnityEngine.Events.UnityAction CancelEvent;
  }
}
