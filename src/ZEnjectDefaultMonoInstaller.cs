/*
 * Registers the scene's GameManager and GamePlayControl, plus one new LevelProgressControl, as
 * single shared instances in the Zenject container. Fields such as UIManager.progressControl
 * resolve to these.
 */
using UnityEngine;
using Zenject;

/// <summary>
/// Container for global dependencies.
/// </summary>
public class ZEnjectDefaultMonoInstaller : MonoInstaller<ZEnjectDefaultMonoInstaller>
{
    [SerializeField]
    private GameManager gameManager;

    [SerializeField]
    private GamePlayControl gamePlayControl;

    public override void InstallBindings()
    {
        Container
            .BindInstance(gameManager)
            .AsSingle();

        Container
            .BindInstance(gamePlayControl)
            .AsSingle();

		Container
			.BindInstance(new LevelProgressControl())
			.AsSingle();
	}
}
