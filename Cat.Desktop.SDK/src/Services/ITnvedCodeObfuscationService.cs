/*
 * Contract for two string-to-string transforms on a code, one for each direction.
 */
namespace Cat.Desktop.SDK.Services
{
	public interface ITnvedCodeObfuscationService
	{
		string Obfuscate(string code);
		string Deobfuscate(string code);
	}
}
