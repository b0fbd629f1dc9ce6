using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace Misazo.SmartCard.MyBioID
{
	/// <summary>
	/// Demographic Data Class extracted from a biometric passport
	/// </summary>
	[ Serializable() ]
	public class DemographicData
	{
		/// <summary>
		/// Raw Data extracted from a passport (MRZ)
		/// </summary>
		public String								_RawMRZData;
		/// <summary>
		/// Lastname of the passport holder
		/// </summary>
		public String								_LastName;
		/// <summary>
		/// Firstname of the passport holder
		/// </summary>
		public String								_FirstName;
		/// <summary>
		/// Country (i.e. issuer)
		/// </summary>
		public String								_Country;
		/// <summary>
		/// Error Flag raised by the CheckSum functionality
		/// </summary>
		public Boolean								_Error;
		/// <summary>
		/// Error description
		/// </summary>
		public String								_ErrorMessage;
		/// <summary>
		/// Passport Type (P,I)
		/// </summary>
		public String								_PassportType;
		/// <summary>
		/// Passport Number
		/// </summary>
		public String								_PassportNumber;
		/// <summary>
		/// Citizenship
		/// </summary>
		public String								_Nationaltiy;
		/// <summary>
		/// Birthdate (YYMMDD)
		/// </summary>
		public String								_BirthDate;
		/// <summary>
		/// Gender (F, M)
		/// </summary>
		public char									_Sex;
		/// <summary>
		/// Passport expiry date (YYMMDD)
		/// </summary>
		public String								_ExpirationDate;
		/// <summary>
		/// Personal number given by the issuer
		/// </summary>
		public String								_PersonalNumber;
		/// <summary>
		/// Image of the stored passport fingerprints.
		/// </summary>
		public Image								_Fingerprints;
		/// <summary>
		/// Raw Template extracted from Smart Card
		/// </summary>
		public byte[]								_FingerTemplateOne;
		/// <summary>
		/// Raw Template extracted from Smart Card
		/// </summary>
		public byte[]								_FingerTemplateTwo;
		/// <summary>
		/// Administrator
		/// </summary>
		public bool									_Administrator;
		/// <summary>
		/// Blacklisted
		/// </summary>
		public bool									_Blacklisted;
		/// <summary>
		/// Visa number
		/// </summary>
		public string								_VisaNumber;
		/// <summary>
		/// Visa expiry date
		/// </summary>
		public string								_VisaExpDate;
		/// <summary>
		/// Last flight number
		/// </summary>
		public string								_LastFlightNumber;
		/// <summary>
		/// Demographic Data Class Constructor init all data fields as void
		/// </summary>
		public DemographicData()
		{
			_RawMRZData				=	String.Empty;
			_LastName				=	String.Empty;
			_FirstName				=	String.Empty;
			_Country				=	String.Empty;
			_Error					=	false;
			_ErrorMessage			=	String.Empty;
			_PassportType			=	String.Empty;
			_PassportNumber			=	String.Empty;
			_Nationaltiy			=	String.Empty;
			_BirthDate				=	String.Empty;
			_Sex					=	' ';
			_ExpirationDate			=	String.Empty;
			_PersonalNumber			=	String.Empty;
			_Administrator			=	false;
			_Blacklisted			=	false;
			_VisaNumber				=	String.Empty;
			_VisaExpDate			=	String.Empty;
			_LastFlightNumber		=	String.Empty;
		}

		/// <summary>
		/// Create an instance of the DemographicData class with all deomgraphic data extracted from bitmap MRZ data
		/// </summary>
		/// <param name="sMRZ"></param>
		/// <returns></returns>
		public static DemographicData ExtractFromPassportMRZ( string sMRZ )
		{
			DemographicData passport = new DemographicData();
			try
			{
				//Remove Whitespace
				sMRZ = sMRZ.Replace( "\r", String.Empty );
				sMRZ = sMRZ.Replace( "\n", String.Empty );
				sMRZ = sMRZ.Replace( "\r\n", String.Empty );
				// A bare MRZ (P with 88, I with 72 or 90 characters) is taken as it is. Otherwise the
				// document code is looked for at index 2, so the first two characters of the
				// input are skipped. A type P input keeps 88 characters from there, so the input
				// must have at least 90 characters or Substring throws and the general catch
				// reports a checksum failure.
				bool bare = ( sMRZ[ 0 ] == 'P' && sMRZ.Length == 88 ) ||
							( sMRZ[ 0 ] == 'I' && ( sMRZ.Length == 72 || sMRZ.Length == 90 ) );
				if( !bare && sMRZ[ 2 ] == 'P' )
					sMRZ = sMRZ.Substring( 2, 88 );
				else if( !bare && sMRZ[ 2 ] == 'I' )
				{
					if( sMRZ.Length == 76 )
						sMRZ = sMRZ.Substring( 2, 72 );
					else
						sMRZ = sMRZ.Substring( 2, 90 );
				}
				// Upper-casing must happen before the checks, because CheckCharacter only maps
				// upper-case letters correctly.
				sMRZ				=	sMRZ.ToUpper();
				if( sMRZ[ 0 ] == 'P' )
				{
					if( sMRZ.Length != 88 )
					{
						passport._ErrorMessage = passport._ErrorMessage + "Invalid number of characters in the MRZ for a passport type P MRZ, the MRZ character string should have 88 characters.";
						passport._Error = true;
					}
				}
				else if( sMRZ[ 0 ] == 'I' )
				{
					if( sMRZ.Length == 72 )
						passport._Error = false;
					else if( sMRZ.Length == 90 )
						passport._Error = false;
					else
					{
						passport._ErrorMessage = passport._ErrorMessage + "Invalid number of characters in the MRZ for a passport type I MRZ, the MRZ character string should have 72 or 90 characters";
						passport._Error = true;
					}
				}
				else
				{
					passport._ErrorMessage = passport._ErrorMessage + "Invalid Document Type specified in the MRZ, the document type specified in the MRZ should be either P or I";
					passport._Error = true;
				}
				// Without a length error the object is replaced here by a fresh one from the type
				// parser, which carries the messages from CheckType_P or CheckType_I.
				if( !passport._Error && sMRZ[ 0 ] == 'P' )
					passport = CheckType_P( sMRZ );
				else if( !passport._Error && sMRZ[ 0 ] == 'I' )
					passport = CheckType_I( sMRZ );
			}
			catch( FormatException )
			{
				passport._ErrorMessage = passport._ErrorMessage + "Unable to parse the characters of the MRZ into their respective data fields. Parse operation failed.";
				passport._Error = true;
			}
			catch( Exception )
			{
				passport._ErrorMessage = passport._ErrorMessage + "Unable to decode the MRZ with the specified CheckSum Value. Parse operation failed.";
				passport._Error = true;
			}
			// This never throws for a bad MRZ; callers must test _Error and read _ErrorMessage.
			// For an unknown document code the empty object with its error set is returned.
			return( passport );
		}

		/// <summary>
		///  P is used to designate a passport
		/// </summary>
		/// <param name="sData"></param>
		/// <returns></returns>
		private static DemographicData CheckType_P( string sData )
		{
            		// Offsets below are relative to the two-character-trimmed, 88-character
            		// string: code at 0, issuer at 2-4, name at 5-43, number at 44-52 with its
            		// check digit at 53, nationality 54-56, birth 57-62 with check 63, sex 64,
            		// expiry 65-70 with check 71, personal number 72-85, its check 86 and the
            		// overall check 87.
            		DemographicData passport	=	new DemographicData();
			try
			{
				passport._PassportType		=	sData[ 0 ].ToString();						//Document Code
				passport._Country			=	sData.Substring( 2, 3 );						//Issuing Country/ Authority
				// Only NUL characters are removed here, so any '<' fillers in the issuer code stay
				// in the value.
				passport._Country			=	passport._Country.Replace(
													new Char().ToString(),
													String.Empty );
				// The double filler "<<" splits the surname from the given names. Single '<'
				// inside each part is turned into a space afterwards.
				string[] data				=	sData.Substring( 5, 39 ).Split(		//Name
													new string[]{ "<<" },
													StringSplitOptions.None );
				passport._LastName			=	data[ 0 ].Replace(
													'<', ' ');
				passport._LastName			=	passport._LastName.Trim();
				// Empty parts produced by trailing fillers are skipped, so a run of '<' adds no
				// extra spaces to the given names.
				for( int t = 1; t < data.Length; t++)
				{
					if( data[ t ] != String.Empty)
						passport._FirstName	+=	data[ t ] + " ";
				}
				passport._FirstName			=	passport._FirstName.Replace(
													'<', ' ');
				passport._FirstName			=	passport._FirstName.Trim();
				passport._PassportNumber	=	sData.Substring( 44, 9 );			//Passport Number
				passport._PassportNumber	=	passport._PassportNumber.Replace(	//Remove Filler Character from the number
													new Char().ToString(),
													String.Empty );
				// int.Parse throws a FormatException for a letter or '<' in a check digit
				// position, which ends parsing and adds the generic parse message.
				int checksum = int.Parse( sData[ 53 ].ToString() );				//CheckSum
				if( !CheckSum( passport._PassportNumber, checksum ) )
				{
					passport._ErrorMessage =passport._ErrorMessage + "Invalid Check Sum Value for the Passport Number. " ;
                    passport._Error = true;
				}
				passport._Nationaltiy		=	sData.Substring( 54, 3 );		//Nationality
				passport._Nationaltiy		=	passport._Nationaltiy.Replace(	//Remove Filler Character
													new Char().ToString(),
													String.Empty );
				passport._BirthDate			=	sData.Substring( 57, 6 );		//Date of Birth 
				int bday = int.Parse( sData[ 63 ].ToString() );					//CheckSum
				if( !CheckSum( passport._BirthDate, bday ) )
				{
					passport._ErrorMessage =passport._ErrorMessage + "Invalid Check Sum Value for the Birth Date. ";
                    passport._Error = true;
				}
				if( sData[ 64 ] == 'M' || sData[ 64 ] == 'F' )					//Sex of the passport holder
					passport._Sex			=	sData[ 64 ];					//M = Male, F = Female
				else
					passport._Sex			=	'U';							//Unknown
				passport._ExpirationDate	=	sData.Substring( 65, 6 );		//Date of expiry of the passport
				int expiry = int.Parse( sData[ 71 ].ToString() );				//CheckSum
				if( !CheckSum( passport._ExpirationDate, expiry ) )
				{
					passport._ErrorMessage		=passport._ErrorMessage	+ "Invalid Check Sum Value for the Expiry Date. ";
                    passport._Error = true;
				}
				passport._PersonalNumber	=	sData.Substring( 72, 14 );		//Citiizen Personal Number
				passport._PersonalNumber	=	passport._PersonalNumber.Replace(
													new Char().ToString(),
													String.Empty );
				int prsnum;
				// An empty personal number may carry '<' as its check digit. That is read as 0,
				// which matches the weighted sum of an all-filler field.
				if( sData[ 86 ] == '<' )										//CheckSUM
					prsnum = 0;
				else
					prsnum = int.Parse( sData[ 86 ].ToString() );
				if( !CheckSum( passport._PersonalNumber, prsnum ) )
				{
					passport._ErrorMessage		=passport._ErrorMessage	+ "Invalid Check Sum Value for the Personal Number. ";
                    passport._Error = true;
				}
                                                                                                //CheckSUM
                                string composite = sData.Substring( 44, 10 ) + sData.Substring( 57, 7 ) + 
                                    sData.Substring( 65, 22 );
                                int overallchecksum = int.Parse( sData[ 87 ].ToString() );
                                if( !CheckSum( composite, overallchecksum ) )
				{
                    passport._ErrorMessage      = passport._ErrorMessage + "Invalid Overall Check Sum Value for the Passport. ";
                    passport._Error             = true;
				}
			}
			catch( FormatException )
			{
				passport._ErrorMessage	=	passport._ErrorMessage	+	"Unable to parse the characters of the MRZ. Operation failed.";
				passport._Error			=	true;
			}
			catch( Exception )
			{
                passport._ErrorMessage	= passport._ErrorMessage	+	"Invalid Check Sum Values Declared.";
				passport._Error			=	true;
			}
			return( passport );
		}

		/// <summary>
		/// I or C or are used to designate a travel document
		/// </summary>
		/// <param name="sData"></param>
		/// <returns></returns>
		private static DemographicData CheckType_I( string sData )
		{
			DemographicData passport =	new DemographicData();
			// Any other length returns an empty object with no error set. ExtractFromPassportMRZ
			// only passes 72 or 90 characters here.
			if( sData.Length == 90 )
				passport	=	Check90Type_I( sData );
			else if( sData.Length == 72 )
				passport	=	Check72Type_I( sData );
			return( passport );
		}

		/// <summary>
		/// I or C are used to designate a travel document MRZ consisting of 90 characters
		/// </summary>
		/// <param name="sData"></param>
		/// <returns></returns>
		private static DemographicData Check90Type_I( string sData )
		{
			// Layout for 90 characters: issuer 2-4, number 5-13 with check 14, birth 30-35 with
			// check 36, sex 37, expiry 38-43 with check 44, nationality 45-47, personal number
			// 48-56, its check 58, the overall check 59 and the name from 60 to the end.
			DemographicData passport	=	new DemographicData();
			try
			{				
				passport._PassportType		=	"I";					//Travel document type
				passport._Country			=	sData.Substring( 2, 3 );//Issuing Authority
				passport._Country			=	passport._Country.Replace(
													new Char().ToString(),
													String.Empty );
				passport._PassportNumber	=	sData.Substring( 5, 9 );//Passport Number
				passport._PassportNumber	=	passport._PassportNumber.Replace(
													new char().ToString(),
													String.Empty );
				int passid = int.Parse( sData[ 14 ].ToString() );		//CheckSum
				if( !CheckSum( passport._PassportNumber, passid ) )
				{
					passport._ErrorMessage = passport._ErrorMessage + "Invalid Check Sum Value for the Passport Number. ";
                    passport._Error = true;
				}
				passport._BirthDate			=	sData.Substring( 30, 6 );	//Date of Birth
				int bday = int.Parse( sData[ 36 ].ToString() );			//CheckSum
				if( !CheckSum( passport._BirthDate, bday ) )
				{
					passport._ErrorMessage = passport._ErrorMessage + "Invalid Check Sum Value for the Birth Date. ";
                    passport._Error = true;
				}
				// Any character other than '<' is kept as the sex, so values outside M and F pass
				// through unchanged here.
				if( sData[ 37 ] == '<' )									//Passport Holder's Sex
					passport._Sex			=	'U';						//Unknown
				else
					passport._Sex			=	sData[ 37 ];
				passport._ExpirationDate	=	sData.Substring( 38, 6 );	//Date of expiry of the passport
				int expiry = int.Parse( sData[ 44 ].ToString() );			//CheckSum
				if( !CheckSum( passport._ExpirationDate, expiry ) )
				{
					passport._ErrorMessage	= passport._ErrorMessage + "Invalid Check Sum Value for the Expiry Date. ";
                    passport._Error = true;
				}
				passport._Nationaltiy		=	sData.Substring( 45, 3 );	//Nationality
				passport._PersonalNumber	=	sData.Substring( 48, 9 );	//Passport holder's Personal Number
				passport._PersonalNumber	=	passport._PersonalNumber.Replace(
													new char().ToString(),
													String.Empty );
				int prsnum;
				if( sData[ 58 ] == '<' )									//CheckSum
					prsnum	=	0;
				else
					prsnum	=	int.Parse( sData[ 58 ].ToString() );
				if( !CheckSum( passport._PersonalNumber, prsnum ) )
				{
					passport._ErrorMessage	= passport._ErrorMessage + "Invalid Check Sum Value for the Personal Number. ";
                    passport._Error = true;
				}                                                               //CheckSUM
                                // The overall check spans the number with its check and the optional
                                // data (5-29), birth with check (30-36), expiry with check (38-44)
                                // and 48-58.
                                string composite = sData.Substring( 5, 25 ) + sData.Substring( 30, 7 ) + sData.Substring( 38, 7 ) +
                                    sData.Substring( 48, 11 );
                                int overallchecksum = int.Parse(sData[59].ToString());
                                if (!CheckSum(composite, overallchecksum))
                                {
                                    passport._ErrorMessage = passport._ErrorMessage + "Invalid Overall Check Sum Value for the Passport. ";
                                    passport._Error         = true;
				}				
				// The double filler "<<" splits the surname from the given names, as for type P.
				string[] data				=	sData.Substring( 60, 30 ).Split( new string[]{ "<<" }, StringSplitOptions.None );	//Passport Holder's name
				passport._LastName			=	data[ 0 ].Replace( '<', ' ' );				//Separate firstname  and lastname
				for( int n = 1; n < data.Length; n++ )
				{
					if( data[ n ] != String.Empty )
						passport._FirstName	+=	data[ n ] + " ";
				}
				passport._FirstName			=	passport._FirstName.Replace( '<', ' ' ).Trim();
			}
			catch( FormatException )
			{
				passport._ErrorMessage	=	passport._ErrorMessage	+	"Unable to parse the characters of the MRZ. Operation failed.";
				passport._Error			=	true;
			}
			catch( Exception )
			{
				passport._ErrorMessage	=	passport._ErrorMessage	+	"Invalid Check Sum Values Declared.";
				passport._Error			=	true;
			}
			return( passport );
		}

		/// <summary>
		/// I or C are used to designate a travel document MRZ consisting of 72 characters
		/// </summary>
		/// <param name="sData"></param>
		/// <returns></returns>
		private static DemographicData Check72Type_I( string sData )
		{
			// Layout for 72 characters: issuer 2-4, name 5-35, number 36-44 with check 45,
			// nationality 46-48, birth 49-54 with check 55, sex 56, expiry 57-62 with check 63,
			// personal number 64-69, its check 70 and the overall check 71.
			DemographicData passport				=	new DemographicData();
			try
			{
				passport._PassportType				=	"I";						//Travel document type
				passport._Country					=	sData.Substring( 2, 3 );	//Issuing authority
				passport._Country					=	passport._Country.Replace(
														new Char().ToString(),
														String.Empty );
				string[] data						=	sData.Substring( 5, 31 ).Split( new string[]{ "<<" }, StringSplitOptions.None );
				passport._LastName					=	data[ 0 ].Replace( '<', ' ' );//separate firstname, lastname and middle name
				for( int n = 1; n < data.Length; n++ )
				{
					if( data[ n ] != String.Empty )
						passport._FirstName			+=	data[ n ] + " ";
				}
				passport._FirstName					=	passport._FirstName.Replace( '<', ' ' ).Trim();
				passport._PassportNumber			=	sData.Substring( 36, 9 );	//Passport Number
				passport._PassportNumber			=	passport._PassportNumber.Replace(
														new Char().ToString(),
														String.Empty );
				int passid = int.Parse( sData[ 45 ].ToString() );			//CheckSum
				if( !CheckSum( passport._PassportNumber, passid ) )
				{
					passport._ErrorMessage	=	passport._ErrorMessage + "Invalid Check Sum Value for the Passport Number. ";
                    passport._Error = true;
				}
				passport._Nationaltiy				=	sData.Substring( 46, 3 );	//Nationality
				passport._BirthDate					=	sData.Substring( 49, 6 );	//Date of Birth
				int bday = int.Parse( sData[ 55 ].ToString() );				//CheckSum
				if( !CheckSum( passport._BirthDate, bday ) )
				{
					passport._ErrorMessage	=	passport._ErrorMessage	+	"Invalid Check Sum Value for the Birth Date. ";
                    passport._Error = true;
				}
				if( sData[ 56 ] == '<' )										//Passport Holder's Sex
					passport._Sex					=	'U';					//Unknown
				else
					passport._Sex					=	sData[ 56 ];
				passport._ExpirationDate			=	sData.Substring( 57, 6 );//Date of expiry of the passport
				int expiry = int.Parse( sData[ 63 ].ToString() );				//CheckSum
				if( !CheckSum( passport._ExpirationDate, expiry ) )
				{
					passport._ErrorMessage	=	passport._ErrorMessage	+	"Invalid Check Sum Value for the Expiry Date. ";
                    passport._Error = true;
				}
				passport._PersonalNumber			=	sData.Substring( 64, 6 );	//Citizen's Personal Number
				passport._PersonalNumber			=	passport._PersonalNumber.Replace(
														new Char().ToString(),
														String.Empty );
				int prsnum;
				if( sData[ 70 ] == '<' )									//CheckSum
					prsnum = 0;
				else
					prsnum = int.Parse( sData[ 70 ].ToString() );
				if( !CheckSum( passport._PersonalNumber, prsnum ) )
				{
					passport._ErrorMessage	=	passport._ErrorMessage	+	"Invalid Check Sum Value for the Personal Number. ";
                    passport._Error = true;
				}                                                               //CheckSUM
                                // The overall check covers 36-45, 49-55 and 57-70.
                                string composite    = sData.Substring( 36, 10 ) + sData.Substring( 49, 7 ) + 
                                    sData.Substring( 57, 14 );
                                int overallchecksum = int.Parse(sData[71].ToString());
				if( !CheckSum( composite, overallchecksum ) )
				{
					passport._ErrorMessage	=	passport._ErrorMessage	+	"Invalid Overall Check Sum Value for the Passport. ";
                    passport._Error = true;
				}
			}
			catch( FormatException )
			{
				passport._ErrorMessage =	passport._ErrorMessage	+	"Unable to parse the characters of the MRZ. Operation failed.";
				passport._Error		=		true;
			}
			catch( Exception )
			{
				passport._ErrorMessage	=	passport._ErrorMessage	+	"Invalid Check Sum Values Declared.";
				passport._Error			=	true;
			}
			return( passport );
		}

		/// <summary>
		/// This function entails the algorithm for verifying the MRZ checksum digit
		/// </summary>
		/// <param name="sData">MRZ String for checking</param>
		/// <param name="nResult">CheckSum to compare with</param>
		/// <returns></returns>
		private static bool CheckSum( string sData, int nResult )
		{
			// Weighted MRZ check digit: weights repeat 7, 3, 1 over the characters and the sum
			// modulo 10 must equal nResult. Example "520727": 5*7+2*3+0*1+7*7+2*3+7*1 = 103, so
			// the check digit is 3.
			int num				=	0;
			int factor			=	7;
			for( int n = 0; n < sData.Length; n++ )
			{
				num				+=	factor * CheckCharacter( sData[ n ] );
				switch( factor )
				{
					case 7:
						factor	=	3;
						break;
					case 3:
						factor	=	1;
						break;
					default:
						factor	=	7;
						break;
				}
			}
			return ( nResult == ( num % 10 ));
		}

		/// <summary>
		/// Compute the value of each character found in the MRZ
		/// </summary>
		/// <param name="ch">character in MRZ</param>
		/// <returns>value for non-delimiter characters</returns>
		private static int CheckCharacter( char ch )
		{
			// Digits map to their own value, '<' maps to 0, and any other character maps to 10
			// plus its distance from 'A', so 'A' is 10 and 'Z' is 35. Lower-case letters would
			// give larger values, which is why the caller upper-cases the MRZ first.
			try
			{
				return( int.Parse( ch.ToString() ) );
			}
			catch( FormatException )
			{
				if( ch.Equals( '<' ) )
					return 0;
				else
				{
					char a = 'A';
					return 10 + ch - a;
				}
			} 
		}

		/// <summary>
		/// Format the human readable date from yyMMdd to 
		/// dd mmmmm yyyy
		/// </summary>
		/// <param name="sData">
		/// String Containing the date in the MRZ
		/// </param>
		/// <returns>a string containing the formatted human readable date</returns>
		public static string DateFormatString( string sData )
		{
			try
			{
                string[] f =    {
                                    "yyMMdd"
                                };
				// Any parse failure falls through to the catch, which hands back the input
				// unchanged.
				System.DateTime d = DateTime.ParseExact( sData,
					f,
					new System.Globalization.CultureInfo( "en-US" ),
					System.Globalization.DateTimeStyles.None );
				return ( d.ToString( "dd MMMM yyyy" ) );
			}
			catch
			{
				return ( sData.ToString() );
			}
		}

		/// <summary>
		/// Serializes the LastName and FirstName fields.
		/// </summary>
		/// <returns>A String containing the serialized information.</returns>
		public override string ToString()
		{
			string sData = string.Empty;
			// A null name field is formatted as empty text, giving "LAST;" for a holder with no
			// first name.
			try
			{
			    sData = String.Format("{0};{1}", _LastName, _FirstName);
			}
			catch( Exception e )
			{
				e.ToString();
			}
			return sData;

		}
	}
	// public class DemographicData
}
