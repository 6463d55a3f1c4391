using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Minijuego de password
/// </summary>
public class Pass : MonoBehaviour
{
    /// <summary>
    /// This is in world units per frame, so the slide speed depends on frame rate. MoveTowards with
    /// an unbounded step always lands exactly 24 units further.
    /// </summary>
    private const int HolderSpeed = 24;

    [SerializeField]
    private Text _displayText;
    [SerializeField]
    private List<Button> _buttons;
    [SerializeField]
    private GameObject _passGeneratorHolder;
    [SerializeField]
    private Text _passGeneratorText;
    [SerializeField]
    private Button _passGeneratorButton;
    [SerializeField]
    private GameObject _wrongMesagePanel;
    [SerializeField]
    private Image _timerCircle;

    private int _passLength;
    private string _input;
    private int _charPosition;

    private bool _seeingPass;
    private string _pass;

    //Estados
    enum STATE
    {
        NEWPASS,
        ENTERING,
        WAITING,
        LEAVING
    }
    private float _time;
    private float _waitingTime;
    private STATE _state;

    void Update()
    {
        //Se usa una maquina de estados para el quitar
        //|***MAQUINA DE ESTADOS***|
        if (_seeingPass)
        {
            // This runs only while _seeingPass is set. NEWPASS fills the timer and draws a
            // password. ENTERING slides the holder right until its anchored x reaches 0. WAITING
            // drains the timer over _waitingTime seconds. LEAVING slides the holder out past -1080
            // and unlocks input.
            switch (_state)
            {
                //Se genera un nuevo passwor limpiamos el visor y generamos el pass
                case STATE.NEWPASS:
                    {
                        _timerCircle.fillAmount = 1;
                        ClearDisplay();
                        _passGeneratorButton.interactable = false;
                        GeneratePass();
                        _state = STATE.ENTERING;
                    }
                    break;

                //El holder del pas escondido se mete el la pantalla
                case STATE.ENTERING:
                    {
                        // The move stops at the first frame with x >= 0, so it can overshoot by up
                        // to one step.
                        if (_passGeneratorHolder.GetComponent<RectTransform>().anchoredPosition.x < 0.0f)
                            _passGeneratorHolder.transform.position = Vector3.MoveTowards(_passGeneratorHolder.transform.position, _passGeneratorHolder.transform.position + new Vector3(HolderSpeed, 0, 0), float.MaxValue);
                        else
                        {
                            _time = Time.time;
                            _state = STATE.WAITING;
                        }
                    }
                    break;
                //Avisamos al usuario que le queda poco tiempo para memorizar.
                case STATE.WAITING:
                    {
                        // Example: with a 5 s wait, 2 s in gives 1 - 2/5 = 0.6.
                        _timerCircle.fillAmount = 1 - ((Time.time - _time) / _waitingTime);

                        if ((Time.time - _time) > _waitingTime)
                        {
                            // This is set to exactly 0 because the last computed fill may be
                            // slightly negative.
                            _timerCircle.fillAmount = 0;
                            _state = STATE.LEAVING;
                        }
                    }
                    break;
                //El holder del pas se saca de la pantalla.
                case STATE.LEAVING:
                    {
                        if (_passGeneratorHolder.GetComponent<RectTransform>().anchoredPosition.x > -1080f)
                            _passGeneratorHolder.transform.position = Vector3.MoveTowards(_passGeneratorHolder.transform.position, _passGeneratorHolder.transform.position - new Vector3(HolderSpeed, 0, 0), float.MaxValue);
                        else
                        {
                            //Se desbloquean  los objetos y el el boton de see paswors
                            _passGeneratorButton.interactable = true;
                            // The keypad stays locked until the holder is fully off screen.
                            LockButtons(false);
                            _seeingPass = false;
                        }
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Inicia el minijuego
    /// </summary>
    public void StartMiniGame()
    {
        for (int i = 0; i < transform.childCount; ++i)
            transform.GetChild(i).gameObject.SetActive(true);

        // Both are fixed at difficulty 3: a 5-second wait and 6 digits. SetPassLength must run
        // before ClearDisplay, which pads to _passLength.
        SetWaitingTime(3); //Dependiendo de la dificultad la longitud del password y el tiempo varian
        SetPassLength(3);
        ClearDisplay();
        LockButtons(true);
    }

    /// <summary>
    /// Añade el numero pulsado en el teclado al campo de texto.
    /// </summary>
    /// <param name="number"></param>
    public void NumberButtonPressed(int number)
    {
        // The input is always _passLength characters: typed digits followed by dashes. Example
        // with length 4: "12--" plus a 7 gives "127-". number must be 0-9 to keep one character
        // per slot. Presses on a full display are ignored.
        if (_charPosition < _passLength)
        {
            //Como es un string inmutable copiamos el string hasta el punto actua en la que quermos iniciar el nuevo string

            //Copiamos el original
            string temp = _input;
            _input = string.Empty;

            //Copiamos los caracteres hata la posicion del char actual
            for (int i = 0; i < _charPosition; ++i)
                _input += temp[i];

            //Añadimos el valor del numero
            _input += number.ToString();
            ++_charPosition;
            //Rellenamos con guiones
            for (int i = _charPosition; i < _passLength; i++)
                _input += "-";
            //La saginamos al texto
            _displayText.text = _input;
        }
    }

    /// <summary>
    /// Elimina un numero del campo de texto
    /// </summary>

    public void DeleteNumber()
    {
        //EN vez de eliminarlo e inicar el string por el final lo que hacemos es, reducir la posicon en la que estamos
        //con esto estariamos dejando el numero que haiamos puesto, de forma que se sonbre escribiria en vez de eliminar el anterior
        //por eso devemos reemplazar por guiones
        if (_charPosition > 0)
        {
            // Example: "127-" becomes "12--". The digit is replaced by a dash, not just passed
            // over.
            --_charPosition;
            //Copiamos el string en uno auxiliar
            string temp = _input;
            //Iniciamos el original
            _input = string.Empty; ;

            //Copiamos los caracteres hata la posicion del char actual
            for (int i = 0; i < _charPosition; ++i)
                _input += temp[i];

            //Rellenamos con guiones
            for (int i = _charPosition; i < _passLength; i++)
                _input += "-";

            _displayText.text = _input;
        }
    }

    /// <summary>
    /// Muestra el password durante un tiempo mientras todos los botones del juego estan bloqueados.
    /// comienza la maquina de estados
    /// </summary>
    public void SeePassword()
    {
        LockButtons(true);
        _state = STATE.NEWPASS;
        _seeingPass = true;
    }

    /// <summary>
    /// Comprueba el password insertado por el jugador esta bien y finaliza el mini juego.
    /// </summary>
    public void CheckIfRight()
    {
        // A dash never equals a digit, so only a complete entry can match. Before any password is
        // generated, _pass is null and nothing matches.
        if (_pass == _input)
        {
            for (int i = 0; i < transform.childCount; ++i)
                transform.GetChild(i).gameObject.SetActive(false);
        }
        else
        {
            // Every button, including the password one, stays locked until the wrong-message panel
            // is acknowledged.
            LockButtons(true);
            _passGeneratorButton.interactable = false;
            _wrongMesagePanel.SetActive(true);
            ClearDisplay();
        }
    }

    public void WrongMassageAcept()
    {
        _wrongMesagePanel.SetActive(false);
        // Acknowledging immediately shows a fresh password; the old one is not reused.
        _state = STATE.NEWPASS;
        _seeingPass = true;
    }

    #region AUXILIARES

    /// <summary>
    /// The length is difficulty + 3 and the wait is 8 - difficulty seconds. Values outside 0-5
    /// leave the previous setting.
    /// </summary>
    private void SetPassLength(int difficulty)
    {
        switch (difficulty)
        {
            case 0:
                _passLength = 3;
                break;
            case 1:
                _passLength = 4;
                break;
            case 2:
                _passLength = 5;
                break;
            case 3:
                _passLength = 6;
                break;
            case 4:
                _passLength = 7;
                break;
            case 5:
                _passLength = 8;
                break;
        }
    }

    private void ClearDisplay()
    {
        _input = string.Empty;

        for (int i = 0; i < _passLength; ++i)
            _input += "-";

        // The cursor resets so the next digit goes into the first slot.
        _charPosition = 0;
        _displayText.text = _input;
    }

    private void SetWaitingTime(int difficulty)
    {
        switch (difficulty)
        {
            case 0:
                _waitingTime = 8;
                break;
            case 1:
                _waitingTime = 7;
                break;
            case 2:
                _waitingTime = 6;
                break;
            case 3:
                _waitingTime = 5;
                break;
            case 4:
                _waitingTime = 4;
                break;
            case 5:
                _waitingTime = 3;
                break;
        }
    }

    /// <summary>
    /// Bloquea o desbloquea todos los botones del videojuegos
    /// </summary>
    /// <param name="Lock"></param>
    private void LockButtons(bool Lock)
    {
        foreach (Button b in _buttons)
            b.interactable = !Lock;
    }

    /// <summary>
    /// Genera el password correspondiendo a la longitud actual
    /// </summary>
    private void GeneratePass()
    {
        //para generar un numero indicando la cantidad de digitos podemos hacerlo con pow
        //como el primer numero se guarda como cero, le restamos uno de forma que tenemos el 
        //ultimo numero posible y Random nos genera un numero de la forma 0-max
        int max = ((int)Mathf.Pow(10, _passLength)) - 1;
        // The int overload of Random.Range excludes its upper bound, hence max + 1. Example:
        // length 6 gives 0 to 999999. Lengths up to 8 keep 10^length within int range.
        int randomN = Random.Range(0, max + 1);

        _pass = randomN.ToString();

        // Left-pads with zeros, so 42 at length 4 becomes "0042" and the shown password always has
        // _passLength digits.
        while (_pass.Length < _passLength)
            _pass = "0" + _pass;

        _passGeneratorText.text = _pass;

    }

    #endregion


}
