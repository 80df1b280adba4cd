/// <summary>
/// Encrypts saved data; bound by AbstractDependencyInstaller.bindEncryptor.
/// </summary>
public class EncryptorImpl
{
}
