public class GameVariables
{
    public static int field_width = 10;
    public static int field_height = 13;
    // A piece spawns at this z and slides to 0 once it lands.
    public static float zCoord = -1;
    public static float gameSpeed = 2;
    public static float deltaSpeed = 0.5f;
    public static float dropSpeed = 20;
    public static float movementSpeed = 10;
    public static int ColorDensity = 4;
    public static int colorRarity = 10;
    public static bool canCreateNewObject = true;
    public static bool GamePause;
    public static bool GameOver;
    public static int score;
    public static int changeSpeedCounter;
    public static int gameSpeedGui = 1;
    // Only names the best-score key.
    public static string dificulty = "Normal";
}
