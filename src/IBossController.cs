// DetectGameMode hands a boss level's DTO and extra data to the scene's boss controller.
public interface IBossController
{
    void ConfigBossController(BaseLevelDTO baseLevelDTO, string data);
}
