using System.Collections.Generic;
using System;
using System.Linq;
using System.Globalization;

namespace Caltetix.Protocol.lc3.Response {
    
    /// <summary>
    /// Parses one response line per channel into the base arrays, for at most two channels.
    /// </summary>
    public class GetLC3SensorInformationCmdResponse : Caltetix.Protocol.Response.GetSensorInformationCmdResponse {
        
        //Handle LC3 responses:

        //Example response from "g S" command:
        //<< [2];
        //0.213316	3.440791	1;
        //2 -16000000.000000	0.672291	7;
        //9 -7712000.000000	1.092075	7;
        //2 -1:	GT:2	ZR:-1.66e+007	GF:1.008494e+000	GO:2.742791e+001
        //	PA:0.000000e+000	PB:0.000000e+000	PC:0.000000e+000
         
        public GetLC3SensorInformationCmdResponse(List<string> responses) {
            //LC3 will support only two channels

            int int_start_str = 0, int_end_str = 0;           
                    
            // en-US culture so that "1.008494e+000" parses with a dot as the decimal mark,
            // whatever the PC locale.
            System.Globalization.CultureInfo englishCulture = new System.Globalization.CultureInfo("en-US");

            string  gtResponse;

            //iterate through the response:
            channels = 2;

            // A null or empty list leaves every array null; callers must check IsValidResponse
            // before using the getters.
            if (responses == null || responses.Count==0) {
                isValidResponse = false;
            } else {

                isPolynomial = new bool[channels];
                isChanEnabled = new bool[channels];
                gageType = new int[channels];
                zeroReading = new double[channels];
                gageFactor = new double[channels];
                gageOffset = new double[channels];
                polyAcoef = new double[channels];
                polyBcoef = new double[channels];
                polyCcoef = new double[channels];

                initArrays();
                int j = 0;

                // Each line is read as GT: followed either by ZR:/GF:/GO: or by PA:/PB:/PC:. The
                // keys must appear in that order, or the Substring lengths go negative and throw.
                foreach (string gtRsp in responses) {

                    // A line without GT: marks the whole response invalid, and stops parsing while
                    // keeping the earlier channels.
                    if (!gtRsp.Contains(GAGE_TYPE)) {
                        isValidResponse = false;
                        break;
                    }

                    //start at the char right after "GT:":
                    int_start_str = gtRsp.IndexOf(GAGE_TYPE) + GAGE_TYPE.Length;

              
                    if (gtRsp.Contains(ZERO_READ)) { //no polynomoial
                                    
                        //end at the char right before "ZR:":
                        int_end_str = gtRsp.IndexOf(ZERO_READ);

                        // The text between GT: and ZR:, e.g. "2A", holds the gage number and the
                        // channel letter.
                        gtResponse = gtRsp.Substring(int_start_str, int_end_str - int_start_str).Trim();
                        int ACharIndx = -1, BCharIndx = -1;

                        ACharIndx = gtResponse.IndexOf('A');
                        BCharIndx = gtResponse.IndexOf('B');
                        // Channel A stores the gage number times 10, e.g. "2A" gives 20. Channel B
                        // stores the number times 10 plus 1, e.g. "9B" gives 91.
                        if (ACharIndx >= 0) {
                            j = 0;
                            isChanEnabled[j] = true;
                            gageType[j] = int.Parse(gtResponse.Substring(0, ACharIndx))*10;
                        } else if (BCharIndx >= 0) {
                            // A B line that arrives first moves to index 1, so channel B always
                            // lands in slot 1.
                            if (j == 0) j++;
                            isChanEnabled[j] = true;
                            gageType[j] = int.Parse(gtResponse.Substring(0, BCharIndx))*10+1;
                        }

                        //start at the char right after "ZR:":
                        int_start_str = int_end_str + ZERO_READ.Length;
                        //end at the char right before "GF:":
                        int_end_str = gtRsp.IndexOf(GAGE_FACTOR);
                        // Values use exponent notation, e.g. "-1.66e+007" parses to -16600000.
                        zeroReading[j] = double.Parse(
                                   gtRsp.Substring(int_start_str, int_end_str - int_start_str).Trim(),
                                   englishCulture);
                
                        //start at the char right after "GF:":
                        int_start_str = int_end_str + GAGE_FACTOR.Length;
                        //end at the char right before "GO:":
                        int_end_str = gtRsp.IndexOf(GAGE_OFFSET);
                        gageFactor[j] = double.Parse(
                                   gtRsp.Substring(int_start_str, int_end_str - int_start_str).Trim(),
                                   englishCulture);

                        //start at the char right after "GO:":
                        int_start_str = int_end_str + GAGE_OFFSET.Length;
                        gageOffset[j] = double.Parse(
                                   gtRsp.Substring(int_start_str).Trim(),
                                   englishCulture);

                   } else if (gtRsp.Contains(POLY_A_COEF)) {

                        // The PA: branch runs only when ZR: is absent, so a line never fills both
                        // coefficient sets.
                        //end at the char right before "PA:":
                        int_end_str = gtRsp.IndexOf(POLY_A_COEF);
                        gtResponse = gtRsp.Substring(int_start_str, int_end_str - int_start_str).Trim();
                        int ACharIndx = -1, BCharIndx = -1;
                        ACharIndx = gtResponse.IndexOf('A');
                        BCharIndx = gtResponse.IndexOf('B');
                        if (ACharIndx >= 0) {
                            j = 0;
                            isChanEnabled[j] = true;
                            gageType[j] = int.Parse(gtResponse.Substring(0, ACharIndx))*10;
                        } else if (BCharIndx >= 0) {
                            if (j == 0) j++;
                            isChanEnabled[j] = true;
                            gageType[j] = int.Parse(gtResponse.Substring(0, BCharIndx))*10 + 1;
                        }
                        isPolynomial[j] = true;
                
                        //start at the char right after "PA:":
                        int_start_str = int_end_str + POLY_A_COEF.Length;
                        //end at the char right before "PB:":
                        int_end_str = gtRsp.IndexOf(POLY_B_COEF);
                        polyAcoef[j] = double.Parse(
                                   gtRsp.Substring(int_start_str, int_end_str - int_start_str).Trim(),
                                   englishCulture);
                
                        //start at the char right after "PB:":
                        int_start_str = int_end_str + POLY_B_COEF.Length;
                        //end at the char right before "PC:":
                        int_end_str = gtRsp.IndexOf(POLY_C_COEF);
                        polyBcoef[j] = double.Parse(
                                   gtRsp.Substring(int_start_str, int_end_str - int_start_str).Trim(),
                                   englishCulture);
                
                        //start at the char right after "PC:":
                        int_start_str = int_end_str + POLY_C_COEF.Length;
                        polyCcoef[j] = double.Parse(
                                   gtRsp.Substring(int_start_str).Trim(),
                                   englishCulture);

                    } else {
                        isValidResponse = false;
                        break;
                    }
                    // The index moves on after each line, so three or more lines would run past
                    // the two-slot arrays.
                    j++;
                }
            }
        }

        /// <summary>
        /// Gage type -1 marks a channel that no line filled; every number starts at 0.
        /// </summary>
        private void initArrays() {
            for (int j = 0; j < channels; j++) {
                isChanEnabled[j] = false;
                isPolynomial[j] = false;
                gageType[j] = -1;
                zeroReading[j] = .0;
                gageFactor[j] = .0;
                gageOffset[j] = .0;
                polyAcoef[j] = .0;
                polyBcoef[j] = .0;
                polyCcoef[j] = .0;
            }
        }        
    }
}
