/*
 * Holds the mysterious shop's rank and getNum as received from the server.
 */
using YoukiaCore;

public class MysteriousShopData
{
    public int rank;
    public int getNum;
}
