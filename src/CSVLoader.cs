using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Despite the name, fields are split on tabs, not commas.
/// </summary>
public class CSVLoader {

	/*!	CSVをロード
	 * @param	file	ファイル名
	 * @return	ロードしたCSVの各項目リスト
	 */
	public static List<List<string>> ReadEx( string file ,bool removeFirstLine) {

		List<List<string>> csvDatas = new List<List<string>>();

		// The file path is relative to a Resources folder and has no extension.
		TextAsset csv = Resources.Load(file) as TextAsset;

		int lineCount = 0;
		// Holds the widest row seen, as a column count. For example, two tabs on a line give 3.
		int columnCount = 0;
		csvDatas.Add( new List<string>() );
		// Every row starts with one empty field, which characters are appended to until a tab
		// starts the next field.
		csvDatas[lineCount].Add(string.Empty);

		int i  = 0;
		int j  = 0;

		char separater = '\t';
		while( i < csv.text.Length ){

			if( csv.text[i] == separater ){
				csvDatas[lineCount].Add( string.Empty );
				j++;
				columnCount = Mathf.Max( columnCount, j+1 );
				i++;
			}
			else if( csv.text[i] == '\r' ){
				i++;
				continue;
			}
			else if( csv.text[i] == '\n' ){
				lineCount++;
				j=0;
				csvDatas.Add( new List<string>() );
				csvDatas[lineCount].Add( string.Empty );
				i++;
			}
			else if( csv.text[i] == '"' ){
				i++;
				while (i < csv.text.Length) {
					if (csv.text [i] == '"') {
						if (csv.text.Length > i + 1) {
							// A doubled quote inside a quoted field adds one literal quote
							// character.
							if (csv.text [i + 1] == '"') {
								csvDatas [lineCount] [j] += csv.text [i + 1];
								i += 2;
							} else {
								// Any other quote closes the quoted part; what follows is read
								// into the same field.
								i++;
								break;
							}
						} else {
							i++;
							break;
						}
					} else {
						csvDatas[lineCount][j] += csv.text[i];
						i++;	
					}
				}
			}
			else{
				csvDatas[lineCount][j] += csv.text[i];
				i++;
			}
		}

		// A trailing newline leaves a final row with a single empty field. It is dropped because
		// it is narrower than the widest row, or is that empty field in a file of one column.
		if( csvDatas.Count>0 && ( csvDatas[csvDatas.Count-1].Count < columnCount || ( columnCount == 0 && csvDatas[csvDatas.Count-1][0] == string.Empty ) ) )
			csvDatas.Remove(csvDatas[csvDatas.Count-1]);
		else
			lineCount++;

		// Drops the header row when requested. Nothing is removed if no rows are left.
		if(removeFirstLine)
		if( csvDatas.Count>0 )
			csvDatas.Remove(csvDatas[0]);
	
		return csvDatas;
	}

}
