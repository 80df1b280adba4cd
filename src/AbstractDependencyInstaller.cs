/*
 * Base Zenject installer whose helpers let subclasses register services as eager singletons bound
 * to self and interfaces, plus the audio loader instance.
 */
using Zenject;
using Analytics;

public abstract class AbstractDependencyInstaller : MonoInstaller
{
    public DefaultAudioLoader Loader;

    protected void bindSingle<S>() where S : class
    {
        Container.BindInterfacesAndSelfTo<S>()
            .AsSingle().NonLazy();
    }

    protected void bindAudio()
    {
        Container.Bind<AudioLoader>().FromInstance(Loader);
        bindSingle<AudioService>();
    }

    protected void bindEncryptor()
    {
        bindSingle<EncryptorImpl>();
    }
}
