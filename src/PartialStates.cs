// The State enums of the partial scene and popup classes.

public partial class Scene_cover
{
    enum State { init }
}

public partial class Scene_date
{
    enum State { init }
}

public partial class Scene_gacha
{
    enum State { init }
}

public partial class Scene_download
{
    enum State { init }
}

public partial class UI_Tutorial
{
    enum State { init }
}

public partial class UI_puCharge
{
    enum State { init }
}
