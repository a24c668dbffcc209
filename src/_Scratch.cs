using UnityEngine;
public class GameCube : MonoBehaviour { public static GameCube GetInstance(){return null;} }
public class UserManager : MonoBehaviour { public static UserManager GetInstance(){return null;} }
public class MusicManager : MonoBehaviour { public static MusicManager GetInstance(){return null;} }
public class MessageWindow : MonoBehaviour { public static MessageWindow GetInstance(){return null;} }
public class ComboManager : MonoBehaviour { public static ComboManager GetInstance(){return null;} }
public class CubePowerGenBulletScript : MonoBehaviour { public static CubePowerGenBulletScript GetInstance(){return null;} }
public class MyUIRoot : MonoBehaviour { public static MyUIRoot GetInstance(){return null;} }
public class GameView : MonoBehaviour { public static GameView GetInstance(){return null;} }
public class BackgroundSplashSprite : MonoBehaviour { public static BackgroundSplashSprite GetInstance(){return null;} }
public class UIManager : MonoBehaviour { public static UIManager GetInstance(){return null;} }
public class ViewCreator : MonoBehaviour { public static ViewCreator GetInstance(){return null;} }
public partial class GameEngine { public static GameEngine GetInstance(){return null;} }
