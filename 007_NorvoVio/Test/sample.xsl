<?xml version="1.0" encoding="utf-8"?>
<!-- 007 测试窗口的样例报表：文本、跨页表格（30行，每页12行）、图片、直线、饼图 -->
<html>
  <head>
    <pagesetting>
      <doctype>2</doctype>
      <paperkind>A4</paperkind>
      <landscape>false</landscape>
      <pageleft>15mm</pageleft>
      <pageright>15mm</pageright>
      <pagetop>15mm</pagetop>
      <pagebottom>15mm</pagebottom>
      <fontname>WenQuanYi Micro Hei</fontname>
      <fontsize>10</fontsize>
      <fontcolor>Black</fontcolor>
      <lineshow>true</lineshow>
      <pageno style="font-size:9">第{0}页 共{1}页</pageno>
    </pagesetting>
    <style>
      .title { font-size: 18; font-weight: bold; text-align: center; }
      .grid { border: 0.2mm solid black; padding: 1mm; vertical-align: middle; }
      .head { background: #DCE6F1; font-weight: bold; text-align: center; }
      .num { text-align: right; }
    </style>
  </head>
  <body>
    <image x="0" y="0" width="16mm" byte="true">iVBORw0KGgoAAAANSUhEUgAAADAAAAAwEAIAAACI8LKTAAACZ0lEQVRo3u2aPUhCURTHU2wKiiDoS4qGDBzcrKUhaioXiZaWxqBQEKdaGlpqEkEpaKulJcKlmoqGlnJzELIhCvuCIAqagmw4y4M47368++Xz/qaHqO/8/5x3z7vn3EAj1Eg09tssCEHdAZiONYiANYhASP0tL3OV4mscrmvpp4Gvt0r0fv0jA5/UI+9d3zm4Dtd6PjuyserIVnc+Uhh87uydysZSfWWV0QbULNJ7P2fHtaHTZHm7/ivqP+dK8bVwULZxUgyCHIHsEGsKBuRa8W71diJrtEEyMoUVyKzl9tn5yKNBBiUTm+MXYV2mYJRONm6m617+wVMVg0fJTGsAiM1ZFljhNAhumT8vHVRfdJtABuLks4nToGaxxnvMzAaZ/EDJiJ/BIKhQugWKgV4LQxUTmzt89UVsDJmZ5FK03/0lkyqDUqM7Y9c5UWGZw9HuVeFh0f07VAY590d+gkYXwSA/rTt8GgkG6d00qMFdo+0HEUCrmJd3Ze87IC/wVTqsoqEZBM0KXSLVg+lFDXJ2+VoBTC9qkF9LO6teu0gTsAYRQA2CLq/u8NSB6UUNgmGL7rDVgelFDYJxiu6w1YHpJbQ75LXHTGh30MRjF2kCBINgxqQ7SLm4aySIb4WVyH3ESDAINm9+zSOaVxkq2aLGuKZBM8tnaNqbMHcXBf38nuHB8VMe0WthXln0NsO8ACsOa/ycSy/033RLZmNhZTI9fMj6K06DoLo1i000A0IMez6IgD1hRkDw6x+EBSmtsqME94L7iq220k+5yjvQKTZTtBmE4TQOJgr/2+YtdE66efHhFlQs1iACf32nndn3ZJ2KAAAAAElFTkSuQmCC</image>
    <text x="0" y="2mm" width="180mm" height="10mm" class="title">学员缴费明细</text>
    <text x="0" y="18mm" style="font-size:9;color:#555555">打印人：管理员　　学校：总校</text>
    <line x="0" y="24mm" endx="180mm" endy="24mm" style="border:0.5mm"/>
    <table x="0" y="28mm" width="180mm" maxlines="12" class="grid">
      <thead>
        <tr height="8mm" class="head"><td width="20mm">序号</td><td width="50mm">姓名</td><td>班级</td><td width="40mm">金额</td></tr>
      </thead>
      <tbody>
        <tr height="7mm"><td>1</td><td>学员01</td><td>英语2班</td><td class="num">105.00</td></tr>
        <tr height="7mm"><td>2</td><td>学员02</td><td>英语3班</td><td class="num">110.00</td></tr>
        <tr height="7mm"><td>3</td><td>学员03</td><td>英语1班</td><td class="num">115.00</td></tr>
        <tr height="7mm"><td>4</td><td>学员04</td><td>英语2班</td><td class="num">120.00</td></tr>
        <tr height="7mm"><td>5</td><td>学员05</td><td>英语3班</td><td class="num">125.00</td></tr>
        <tr height="7mm"><td>6</td><td>学员06</td><td>英语1班</td><td class="num">130.00</td></tr>
        <tr height="7mm"><td>7</td><td>学员07</td><td>英语2班</td><td class="num">135.00</td></tr>
        <tr height="7mm"><td>8</td><td>学员08</td><td>英语3班</td><td class="num">140.00</td></tr>
        <tr height="7mm"><td>9</td><td>学员09</td><td>英语1班</td><td class="num">145.00</td></tr>
        <tr height="7mm"><td>10</td><td>学员10</td><td>英语2班</td><td class="num">150.00</td></tr>
        <tr height="7mm"><td>11</td><td>学员11</td><td>英语3班</td><td class="num">155.00</td></tr>
        <tr height="7mm"><td>12</td><td>学员12</td><td>英语1班</td><td class="num">160.00</td></tr>
        <tr height="7mm"><td>13</td><td>学员13</td><td>英语2班</td><td class="num">165.00</td></tr>
        <tr height="7mm"><td>14</td><td>学员14</td><td>英语3班</td><td class="num">170.00</td></tr>
        <tr height="7mm"><td>15</td><td>学员15</td><td>英语1班</td><td class="num">175.00</td></tr>
        <tr height="7mm"><td>16</td><td>学员16</td><td>英语2班</td><td class="num">180.00</td></tr>
        <tr height="7mm"><td>17</td><td>学员17</td><td>英语3班</td><td class="num">185.00</td></tr>
        <tr height="7mm"><td>18</td><td>学员18</td><td>英语1班</td><td class="num">190.00</td></tr>
        <tr height="7mm"><td>19</td><td>学员19</td><td>英语2班</td><td class="num">195.00</td></tr>
        <tr height="7mm"><td>20</td><td>学员20</td><td>英语3班</td><td class="num">200.00</td></tr>
        <tr height="7mm"><td>21</td><td>学员21</td><td>英语1班</td><td class="num">205.00</td></tr>
        <tr height="7mm"><td>22</td><td>学员22</td><td>英语2班</td><td class="num">210.00</td></tr>
        <tr height="7mm"><td>23</td><td>学员23</td><td>英语3班</td><td class="num">215.00</td></tr>
        <tr height="7mm"><td>24</td><td>学员24</td><td>英语1班</td><td class="num">220.00</td></tr>
        <tr height="7mm"><td>25</td><td>学员25</td><td>英语2班</td><td class="num">225.00</td></tr>
        <tr height="7mm"><td>26</td><td>学员26</td><td>英语3班</td><td class="num">230.00</td></tr>
        <tr height="7mm"><td>27</td><td>学员27</td><td>英语1班</td><td class="num">235.00</td></tr>
        <tr height="7mm"><td>28</td><td>学员28</td><td>英语2班</td><td class="num">240.00</td></tr>
        <tr height="7mm"><td>29</td><td>学员29</td><td>英语3班</td><td class="num">245.00</td></tr>
        <tr height="7mm"><td>30</td><td>学员30</td><td>英语1班</td><td class="num">250.00</td></tr>
      </tbody>
    </table>
    <caky x="10mm" y="124mm">
      <title style="font-weight:bold">各班金额</title>
      <body x="10mm" y="130mm" width="60mm" height="60mm">
        <row><name>英语1班</name><value>1200</value></row>
        <row><name>英语2班</name><value>1350</value></row>
        <row><name>英语3班</name><value>1500</value></row>
      </body>
      <list x="0" y="198mm" colwidth="70mm" colwidth2="25mm" rowheight="11mm"/>
    </caky>
  </body>
</html>
