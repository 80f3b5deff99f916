// Stand-in for the NGUI asset: the widgets and helpers that the game's code calls.
using UnityEngine;

public class UIRect : MonoBehaviour { }
public class UIWidget : UIRect { }
public class UIBasicSprite : UIWidget { }
public class UISprite : UIBasicSprite { }
public class UITexture : UIBasicSprite { }
public class UILabel : UIWidget { }
public class UIPanel : UIRect { }
public class UIAtlas : MonoBehaviour { }
public class UIWidgetContainer : MonoBehaviour { }
public class UIButtonColor : UIWidgetContainer { }
public class UIButton : UIButtonColor { }
public class UIToggle : UIWidgetContainer { }
public class UIGrid : UIWidgetContainer { }
public class UIProgressBar : UIWidgetContainer { }
public class UIScrollBar : UIProgressBar { }
public class UIScrollView : MonoBehaviour { }
public class UIRoot : MonoBehaviour { }
public class UICamera : MonoBehaviour { }
public class UIPopupList : UIWidgetContainer { }
public class SpringPanel : MonoBehaviour { public delegate void OnFinished(); }
