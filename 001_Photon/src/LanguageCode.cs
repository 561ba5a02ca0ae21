/// <summary>
/// Member names are the codes of the language files (Resources "Language/CODE"). EN is 0, so an
/// unset field reads English.
/// </summary>
public enum LanguageCode {
	EN,
	AR,
	ZH,
	DE,
	ES,
	FR,
	ID,
	IT,
	JA,
	NL,
	PL,
	PT,
	PT_BR,
	RU,
	SV,
	TR,
	UK
}
