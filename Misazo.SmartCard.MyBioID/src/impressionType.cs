/*
 * Lists fingerprint impression kinds (plain, rolled, swipe) with fixed numeric codes.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Misazo.SmartCard.MyBioID
{
	public enum impressionType
	{
		plainFingerprint = 0,
		rolledFingerprint = 1,
		SwipeFingerprint = 8 
	}
}
