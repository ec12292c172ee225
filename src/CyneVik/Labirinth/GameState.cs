namespace CyneVik.Labirinth
{
    public enum GameState { MainMenu, SelectLevel, Playing, Pause, Finish, RateUs, Config }
}
