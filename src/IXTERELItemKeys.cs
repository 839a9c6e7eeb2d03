public enum IXTERELItemKeys
{
    FOOD,//Comida
    WOOD,//Madera
    WATER,//Agua
    ROCK,//Piedra
    BRONZE,//Bronce
    GOLD,//Oro
    HARD,//Acero
    XP,//Experiencia
    TICKET,//Ticket
    ENERGY_IDLE,//Energia idle
    MINES,//Minas totales
    SHIPYARD,
    GIFT,
    ALL,
    MULTIPLAYER,
    STORY,
    LOGIN,
    NONE,
}
